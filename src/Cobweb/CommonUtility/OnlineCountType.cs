using System.Web;

namespace Cobweb.CommonUtility
{
    /// <summary>
    /// 在线人数统计方式
    /// </summary>
    public enum OnlineCountType
    {
        /// <summary>
        /// 缓存
        /// </summary>
        Cache = 0,

        /// <summary>
        /// 数据库
        /// </summary>
        DataBase = 1
    }
   
}
