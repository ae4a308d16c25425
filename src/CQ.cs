using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 触发器的一项：地址的位变为1时执行操作功能，然后按确认方式写触发确认的地址。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class CQ
    {
        [ToolboxItem(true)]
        [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
        public class OPFUN
        {
            public enum FUN : int
            {
                无 = 0, 关闭程序, 最小化, 配方调用, 关机, 配方保存, 画面打印预览, 画面打印, 消息弹窗, 界面弹窗, 播放声音, 调用程序
            }
            FUN fun = FUN.无;
            String arg = "";
            public FUN 功能 { get { return fun; } set { fun = value; } }
            public String 参数 { get { return arg; } set { arg = value; } }
            public override string ToString() { return 功能 + ":" + 参数; }
        }
        [ToolboxItem(true)]
        [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
        public class CONFIRM
        {
            public enum MODE : int
            {
                复位 = 0, 置位, 反转
            }
            internal uint plc = 0;
            string ACTADDR = "";
            String ADDR = "";
            MODE mode = MODE.复位;
            [Browsable(false)]
            public string ACT
            {
                // Resolved once through GADDR and cached. Later changes to 地址 or plc are not
                // reflected unless the cached value is empty.
                get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)plc, 地址); } return ACTADDR; }
            }
            public String 地址 { get { return ADDR; } set { ADDR = value; } }
            public MODE 确认方式 { get { return mode; } set { mode = value; } }
            public override string ToString() { return 确认方式 + ":" + 地址; }
        }
        string ACTADDR = "";
        uint plc = 0;
        String ADDR = "";
        OPFUN op = new OPFUN();
        CONFIRM cf = new CONFIRM();

        [Browsable(false)]
        public string ACT
        {
            // Cached the same way, so set PLC and 地址 before the first read of ACT.
            get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, 地址); } return ACTADDR; }
        }
        /// <summary>
        /// Keeps the confirmation's PLC in step with the trigger's.
        /// </summary>
        public uint PLC { get { return plc; } set { plc = value; cf.plc = value; } }
        /// <summary>
        /// PLC is changed only when VAREDIT.R returns an id other than 666666.
        /// </summary>
        public String 地址 { get { return ADDR; } set { uint pid; ADDR = VAREDIT.R(value, out pid); if (pid != 666666) PLC = pid; } }
        public OPFUN 操作功能 { get { return op; } set { op = value; } }
        /// <summary>
        /// A newly assigned confirmation takes this trigger's PLC.
        /// </summary>
        public CONFIRM 触发确认 { get { return cf; } set { cf = value; cf.plc = plc; } }
        public override string ToString() { return PLC + ":" + 地址; }
    }
}
