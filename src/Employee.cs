using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 控件的显示内容：状态文本及按什么条件切换状态。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class Employee
    {
        public enum STSW : int
        {
            按范围值切换状态 = 0,
            按指定值切换状态,
            按序号值切换状态
        }
        /// <summary>
        /// Starts empty rather than null; the setter can still store null, which ToString counts as
        /// 0.
        /// </summary>
        ST_SW_IF[] sts = new ST_SW_IF[0];
        STSW sw = STSW.按序号值切换状态;
        UInt64 dfid = 0;

        public ST_SW_IF[] 状态文本 { get { return sts; } set { sts = value; } }
        public STSW 状态切换条件 { get { return sw; } set { sw = value; } }
        public UInt64 默认状态文本ID { get { return dfid; } set { dfid = value; } }
        public override string ToString() { return "(" + (状态文本 == null ? 0 : 状态文本.Length) + ")"; }
    }
}
