namespace CobwebEnums
{
    /// <summary>
    /// 服务请求信封类型_Sales
    /// </summary>
    public enum ECallWSType_Sales
    {
        #region 客户订单

        /// <summary>
        /// 保存客户订单
        /// </summary>
        SaveCustomerPO =4001,

        /// <summary>
        /// 删除客户订单
        /// </summary>
        DeleteCustomerPO = 4002,

        /// <summary>
        /// 查询客户订单
        /// </summary>
        QueryCustomerPO = 4003,

        #endregion

        #region 客户订单产品

        /// <summary>
        /// 保存客户订单产品
        /// </summary>
        SaveCustomerPOProduct = 4004,

        /// <summary>
        /// 删除客户订单产品
        /// </summary>
        DeleteCustomerPOProduct = 4005,

        /// <summary>
        /// 查询客户订单产品
        /// </summary>
        QueryCustomerPOProduct = 4006
        
        #endregion

    }
}
