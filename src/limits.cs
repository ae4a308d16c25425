using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 运行限制：地址占用双字，时间限制时每6秒减1，值小于0时弹出次数限制窗口。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class limits
    {
        public enum LimitType : int
        {
            /// <summary>
            /// The stored values are 0, 1 and 2, in declared order.
            /// </summary>
            无效 = 0,
            时间限制,
            次数限制
        }
        int plc = 0;
        String ADDR = "";
        LimitType type = LimitType.无效;

        public int PLC { get { return plc; } set { plc = value; } }
        public String 地址 { get { return ADDR; } set { ADDR = value; } }
        public LimitType 限制类型 { get { return type; } set { type = value; } }
        /// <summary>
        /// Shows as "PLC:address", for example "0:M10".
        /// </summary>
        public override string ToString() { return PLC + ":" + 地址; }
    }
}
