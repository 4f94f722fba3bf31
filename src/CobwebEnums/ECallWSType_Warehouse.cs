namespace CobwebEnums
{

    /// <summary>
    /// WebService 业务处理类型_Warehouse
    /// </summary>
    public enum ECallWSType_Warehouse
    {
        //物料入库
        QueryReceiving = 1001,

       
        /// <summary>
        /// Warehouse codes are grouped by thousands: receiving uses the 1000s, barcode registration
        /// and instances the 2000s.
        /// </summary>
        SaveReceiving = 1002,

        /// <summary>
        /// 删除
        /// </summary>
        DeleteReceiving = 1003,


        //一维、二维条码注册
        MaterialInstanceReg = 2001,


        /// <summary>
        /// 查询实体清单
        /// </summary>
        QueryMaterialInstance = 2101,

        /// <summary>
        /// 保存实体清单
        /// </summary>
        SaveMaterialInstance = 2102




    };



}
