namespace CobwebEnums
{
    /// <summary>
    /// WebService 业务处理类型_Quality
    /// </summary>
    public enum ECallWSType_Quality
    {
        #region IQC不良缺陷记录

        /// <summary>
        /// 保存IQC不良缺陷记录
        /// </summary>
        SaveIQCDefect = 7001,

        /// <summary>
        /// 删除IQC不良缺陷记录
        /// </summary>
        DeleteIQCDefect = 7002,

        /// <summary>
        /// 查询IQC不良缺陷记录
        /// </summary>
        QueryIQCDefect = 7003,

        #endregion



        #region IQC检验数据记录

        /// <summary>
        /// 保存IQC检验数据记录
        /// </summary>
        SaveIQCData = 7004,

        /// <summary>
        /// 删除IQC检验数据记录
        /// </summary>
        DeleteIQCData = 7005,

        /// <summary>
        /// 查询IQC检验数据记录
        /// </summary>
        QueryIQCData = 7006

        #endregion

    }
}
