namespace CobwebEnums
{
    /// <summary>
    /// WebService 业务处理类型_MasterData
    /// </summary>
    public enum ECallWSType_MasterData
    {

        #region 通用类型对象（业务字典）

        /// <summary>
        /// 保存通用类型
        /// </summary>
        SaveCommon = 201,

        /// <summary>
        /// 删除通用类型
        /// </summary>
        DeleteCommon = 202,

        /// <summary>
        /// 查询通用类型
        /// </summary>
        QueryCommon = 203,

        #endregion


        #region 供应商

        /// <summary>
        /// 保存供应商
        /// </summary>
        SaveVendor = 2001,

        /// <summary>
        /// 删除供应商
        /// </summary>
        DeleteVendor = 2002,

        /// <summary>
        /// 查询供应商
        /// </summary>
        QueryVendor = 2003,

        #endregion

        #region 客户

        /// <summary>
        /// 查询客户
        /// </summary>
        QueryCustomer = 2004,
        #endregion

        #region 条码引擎服务

        /// <summary>
        /// 生成条码
        /// </summary>
        GenerateBarcode = 2005,
        #endregion

        #region 供应商组

        /// <summary>
        /// 保存供应商组
        /// </summary>
        SaveVendorGroup = 2006,

        /// <summary>
        /// 删除供应商组
        /// </summary>
        DeleteVendorGroup = 2007,

        /// <summary>
        /// 查询供应商组
        /// </summary>
        QueryVendorGroup = 2008,

        #endregion

        #region 供应商类型

        /// <summary>
        /// 保存供应商类型
        /// </summary>
        SaveVendorType = 2009,

        /// <summary>
        /// 删除供应商类型
        /// </summary>
        DeleteVendorType = 2010,

        /// <summary>
        /// 查询供应商类型
        /// </summary>
        QueryVendorType = 2011,

        #endregion



        /// <summary>
        /// 查询缺陷代码
        /// </summary>
        QueryDefectCode = 2012,


        /// <summary>
        /// 查询物料
        /// </summary>
        QueryMaterial = 2013,

        /// <summary>
        /// 查询条码规则
        /// </summary>
        QueryBarcodeRule = 2014,


        /// <summary>
        /// 保存物料
        /// </summary>
        SaveMaterial = 2015,

        /// <summary>
        /// 删除物料
        /// </summary>
        DeleteMaterial = 2016,


        /// <summary>
        /// 保存物料类型
        /// </summary>
        SaveMaterialType = 2017,

        /// <summary>
        /// 删除物料类型
        /// </summary>
        DeleteMaterialType = 2018,


        /// <summary>
        /// 查询物料类型
        /// </summary>
        QueryMaterialType = 2019,


        /// <summary>
        /// 保存物料组
        /// </summary>
        SaveMaterialGroup = 2020,

        /// <summary>
        /// 删除物料组
        /// </summary>
        DeleteMaterialGroup = 2021,

        /// <summary>
        /// 查询物料组
        /// </summary>
        QueryMaterialGroup = 2022,


        /// <summary>
        /// 查询制造商
        /// </summary>
        QueryManufacturer = 2023




    }



}
