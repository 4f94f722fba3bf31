using System.Management;
using Cobweb.CommonUtility.Logger;
using Cobweb.CommonUtility.AppConfig;

namespace Cobweb.CommonUtility.Files
{
    /// <summary>
    /// 文件转换类型
    /// </summary>
    public enum EFileConvetType
    {
        //转flash.swf格式
        Swf,
        //转html格式
        Html
    }

}
