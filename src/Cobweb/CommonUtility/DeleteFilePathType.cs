namespace Cobweb.CommonUtility
{
    /// <summary>
    /// 删除文件类型
    /// </summary>
    public enum DeleteFilePathType
    {
        /// <summary>
        /// 物理路径
        /// </summary>
        PhysicsPath = 1,

        /// <summary>
        /// 假路径
        /// </summary>
        DummyPath = 2,


        /// <summary>
        /// 当前目录下
        /// </summary>
        NowDirectoryPath = 3

    }
}
