using System.Text;

namespace Cobweb.CommonUtility
{
    /// <summary>
    /// 数据操作类型
    /// </summary>
    public enum DataTable_Action
    {
        /// <summary>
        /// 插入
        /// </summary>
        Insert = 0,
        /// <summary>
        /// 修改
        /// </summary>
        Update = 1,
        /// <summary>
        /// 删除
        /// </summary>
        Delete = 2
    }



    /// <summary>
    /// 方法类型
    /// </summary>
    public enum MethodType
    {
        /// <summary>
        /// Post
        /// </summary>
        Post = 1,

        /// <summary>
        /// Get
        /// </summary>
        Get = 2,
    }


    /// <summary>
    /// 正则验证类型
    /// </summary>
    public enum RegexType
    {
        /// <summary>
        /// The numbers start at 0 and are consecutive; adding or reordering members changes the
        /// meaning of any stored value.
        /// </summary>
        Int = 0,
        IntAdd = 1,
        IntSub = 2,
        Num = 3,
        NumAdd = 4,
        NumSub = 5,
        Float = 6,
        FloatAdd = 7,
        FloatSub = 8,
        Email = 9,
        Color = 10,
        Url = 11,
        Chinese = 12,
        Ascii = 13,
        ZipCode = 14,
        Mobile = 15,
        Ip4 = 16,
        Notempty = 17,
        Picture = 18,
        Rar = 19,
        Date = 20
    }

   
}
