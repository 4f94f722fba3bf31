namespace CobwebEnums
{
    /// <summary>
    /// WebService 业务处理类型
    /// </summary>
    public enum EServiceCallType
    {
        /// <summary>
        /// 物料入库
        /// </summary>
        CallWSType_Warehouse = 1,

        /// <summary>
        /// 基础数据服务
        /// </summary>
        CallWSType_MasterData = 2,

        /// <summary>
        /// 设备管理服务
        /// </summary>
        CallWSType_Equipment = 3,


        /// <summary>
        /// 文档服务
        /// </summary>
        CallWSType_Document = 4,


        /// <summary>
        /// Each service area has its own code; changing a number breaks callers that send the
        /// numeric code.
        /// </summary>
        CallWSType_Engineering = 5,


        CallWSType_Personnel = 6,


        CallWSType_Production = 7,


        CallWSType_Purchase = 8,


        CallWSType_Quality = 9,


        CallWSType_Sales = 10,

        /// <summary>
        /// The last entry has a trailing comma, so new members can be added after it.
        /// </summary>
        CallWSType_System = 11,


    }
}
