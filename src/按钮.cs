using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 按钮：指示灯地址的值为 Value，按显示内容显示状态；互锁地址的值为 LockValue，不为 0 时互锁，
    /// 不能操作；按下/松开交给 DCON.Send_DtBut_Wdt。
    /// </summary>
    public class 按钮 : Button
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public enum DatType : int
        {
            /// <summary>
            /// The order is the same as the first nine values of 数据显示器.DatType.
            /// </summary>
            Bit = 0,
            UINT16,
            INT16,
            UINT32,
            INT32,
            F32,
            UINT64,
            INT64,
            DateTime
        }

        /// <summary>
        /// 互锁：另一个地址的值决定按钮能否操作。
        /// </summary>
        [ToolboxItem(true)]
        [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
        public class 互锁设置
        {
            string ACTADDR = "";
            /// <summary>
            /// 实际地址，第一次取时通过 VAR.GADDR 解析
            /// </summary>
            [Browsable(false)]
            public string ACT
            {
                // Resolved once and cached. Changing 互锁地址 or PLC later does not resolve the
                // address again. An empty result is resolved again on every read.
                get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, Addr); } return ACTADDR; }
            }
            string Addr = "";
            uint plc = 0;
            DatType type = DatType.Bit;

            [Description("互锁地址的数据类型")]
            public DatType 互锁类型 { get { return type; } set { type = value; } }
            [Description("互锁地址")]
            [Editor(typeof(StringText), typeof(UITypeEditor))]
            public string 互锁地址
            {
                get { return Addr; }
                set
                {
                    uint pid;
                    Addr = VAREDIT.R(value, out pid);
                    // A pid of 666666 leaves PLC as it is. Any other pid returned by VAREDIT.R
                    // replaces it.
                    if (pid != 666666) { PLC = pid; }
                }
            }
            [Description("互锁地址绑定的PLC或设备编号")]
            public uint PLC { get { return plc; } set { plc = value; } }
        }

        string ACTADDR = "";
        /// <summary>
        /// 指示灯的实际地址，第一次取时通过 VAR.GADDR 解析
        /// </summary>
        [Browsable(false)]
        public string ACT
        {
            // Cached like 互锁设置.ACT. Later changes to 指示灯地址 or PLC do not resolve the address
            // again.
            get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, Addr); } return ACTADDR; }
        }

        string idtxt = "";
        uint level = 0;
        uint plc = 0;
        DatType type = DatType.Bit;
        string Addr = "";
        ulong val = 0;
        /// <summary>
        /// Only 32 bits are kept, so interlock values above uint.MaxValue cannot be held.
        /// </summary>
        uint lockval = 0;
        互锁设置 lockset = new 互锁设置();
        Employee txt = new Employee();
        OpSet opset = new OpSet();
        uint lang = 0;

        /// <summary>
        /// 父容器名链加控件名，权限表用它识别控件
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string IDTxt { get { return idtxt; } set { idtxt = value; } }

        [Category("GARSATEC")]
        [Description("操作需要的安全级别")]
        public uint 安全级别 { get { return level; } set { level = value; } }

        [Category("GARSATEC")]
        [Description("设置绑定的PLC或设备编号")]
        public uint PLC { get { return plc; } set { plc = value; } }

        [Category("GARSATEC")]
        [Description("指示灯地址的数据类型")]
        public DatType 指示类型 { get { return type; } set { type = value; } }

        [Category("GARSATEC")]
        [Description("指示灯地址")]
        [Editor(typeof(StringText), typeof(UITypeEditor))]
        public string 指示灯地址
        {
            get { return Addr; }
            set
            {
                uint pid;
                // 设置有专用变量的地址送到PLC绑定设置
                Addr = VAREDIT.R(value, out pid);
                // Setting the address can also overwrite PLC.
                if (pid != 666666) { PLC = pid; }
            }
        }

        /// <summary>
        /// 指示灯地址读到的值
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ulong Value { get { return val; } set { val = value; new PClass().TxtShow(this, 显示内容, val); } }

        /// <summary>
        /// 互锁地址读到的值（低32位）
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public uint LockValue { get { return lockval; } set { lockval = value; } }

        [Category("GARSATEC")]
        [Description("互锁设置")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public 互锁设置 互锁 { get { return lockset; } set { lockset = value; } }

        [Category("GARSATEC")]
        [Description("按状态显示的文本和颜色")]
        [Editor(typeof(ButtonTxt), typeof(UITypeEditor))]
        public Employee 显示内容 { get { return txt; } set { txt = value; } }

        [Category("GARSATEC")]
        [Description("按下时执行的功能")]
        public OpSet 开关功能 { get { return opset; } set { opset = value; } }

        /// <summary>
        /// 当前语言，由 PClass.UpLanguage 设置
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public uint 语言 { get { return lang; } set { lang = value; } }

        /// <summary>
        /// True only after a press actually sent 1. It makes sure the release sends 0 exactly once.
        /// </summary>
        bool down = false;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The interlock applies only when an interlock address is resolved (longer than one
            // character) and its value is not 0. Nothing is sent while it applies.
            if (互锁.ACT.Length > 1 && LockValue != 0)
            {
                PClass.Tip.Show("互锁中，不能操作！", this, 0, Height, 3000);
                PClass.TipState = true;
                return;
            }
            // IsOperate may open a login or authority dialog. It is called only when the button
            // has a function, so buttons without one never prompt.
            if (开关功能.开关.Length > 0 && 权限修改.IsOperate(IDTxt, 安全级别))
            {
                down = true;
                new DCON().Send_DtBut_Wdt(this, 1);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // 只有按下时执行过的按钮才在松开时执行（瞬动复位）
            if (down)
            {
                // Cleared before sending, so a second MouseUp sends nothing.
                down = false;
                new DCON().Send_DtBut_Wdt(this, 0);
            }
        }
    }
}
