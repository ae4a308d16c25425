using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 一个PLC数值：与 Column 同样的地址、PLC、类型、小数位数和字符串长度。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PLC数值 : Column
    {
    }
}
