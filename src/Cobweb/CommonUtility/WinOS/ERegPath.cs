namespace Cobweb.CommonUtility.WinOS
{
    /// <summary>
    /// 注册表路径
    /// </summary>
    public enum ERegPath
    {
        /// <summary>
        /// 类配置根
        /// </summary>
        ClassesRoot = 1,
        /// <summary>
        /// 当前配置
        /// </summary>
        CurrentConfig = 2,

        /// <summary>
        /// 当前用户
        /// </summary>
        CurrentUser = 3,

        /// <summary>
        /// 本机
        /// </summary>
        LocalMachine = 4,

        /// <summary>
        /// 用户
        /// </summary>
        Users = 5
    }
}
