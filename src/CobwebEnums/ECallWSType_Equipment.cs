namespace CobwebEnums
{
    /// <summary>
    /// WebService 业务处理类型_Equipment
    /// </summary>
    public enum ECallWSType_Equipment
    {
        /// <summary>
        /// 保存机台
        /// </summary>
        SavaEquipment = 3001,

        /// <summary>
        /// 删除机台
        /// </summary>
        DeleteEquipment = 3002,

        /// <summary>
        /// 查询机台
        /// </summary>
        QueryEquipment = 3003,

        /// <summary>
        /// 保存机台组
        /// </summary>
        SaveEquipGroup = 3004,

        /// <summary>
        /// 删除机台组
        /// </summary>
        DeleteEquipGroup = 3005,

        /// <summary>
        /// 查询机台组
        /// </summary>
        QueryEquipGroup = 3006,

        /// <summary>
        /// 保存机台类型
        /// </summary>
        SaveEquipType = 3007,

        /// <summary>
        /// 删除机台类型
        /// </summary>
        DeleteEquipType = 3008,

        /// <summary>
        /// 查询机台类型
        /// </summary>
        QueryEquipType = 3009
    }
}
