using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 数据库的一列：Column 已有名称、地址、PLC、类型、小数位数和字符串长度，这里只加上数据类型。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class 字段 : Column
    {
        /// <summary>
        /// The numbering differs from 按钮.DatType and 数据显示器.DatType, so values cannot be exchanged
        /// between these enums by number.
        /// </summary>
        public enum DatType : int
        {
            Bool = 0,
            INT16,
            INT32,
            UINT16,
            UINT32,
            F32,
            String,
            SIEMENS_String,
            DateTime
        }
    }
}
