using System;

namespace Cobweb.CommonUtility
{
    /// <summary>
    /// 数据类型
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// String
        /// </summary>
        Str = 1,
        /// <summary>
        /// DateTime
        /// </summary>
        Dat = 2,
        /// <summary>
        /// Int
        /// </summary>
        Int = 3,
        /// <summary>
        /// Long
        /// </summary>
        Long = 4,
        /// <summary>
        /// Double
        /// </summary>
        Double = 5,
        /// <summary>
        /// Value 6; the numbers start at 1 and each stands for one rule in order, so existing
        /// values must not be renumbered.
        /// </summary>
        CharAndNum = 6,
        Email = 7,
        CharAndNumAndChinese = 8
        
    }
}
