using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 标签：功能为 标签 时只显示静态文本，否则显示监控地址的值（数值或字符串）。
    /// </summary>
    public class 标签 : Label
    {
        /// <summary>
        /// 标签功能
        /// </summary>
        public enum FunType : int
        {
            标签 = 0,
            数值显示,
            状态显示
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        public enum DatType : int
        {
            Bit = 0,
            UINT16,
            INT16,
            UINT32,
            INT32,
            F32,
            UINT64,
            INT64,
            DateTime,
            String,
            SIEMENS_String
        }

        string ACTADDR = "";
        /// <summary>
        /// 监控地址的实际地址，第一次取时通过 VAR.GADDR 解析
        /// </summary>
        [Browsable(false)]
        public string ACT
        {
            // The resolved address is cached after the first non-empty result. Changing PLC or
            // 监控地址 later does not refresh it. While GADDR returns an empty string, every read
            // resolves again.
            get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, Addr); } return ACTADDR; }
        }

        string idtxt = "";
        uint level = 0;
        uint plc = 0;
        FunType fun = FunType.标签;
        DatType type = DatType.UINT16;
        string Addr = "";
        uint len = 20;
        uint dec = 0;
        string prefix = "";
        string suffix = "";
        string nulltxt = "";
        ulong val = 0;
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
        [Description("标签:只显示静态文本，不读取监控地址")]
        public FunType 功能 { get { return fun; } set { fun = value; } }

        [Category("GARSATEC")]
        [Description("监控地址的数据类型")]
        public DatType 数据类型 { get { return type; } set { type = value; } }

        [Category("GARSATEC")]
        [Description("监控地址")]
        [Editor(typeof(StringText), typeof(UITypeEditor))]
        public string 监控地址
        {
            get { return Addr; }
            set
            {
                uint pid;
                // 设置有专用变量的地址送到PLC绑定设置
                Addr = VAREDIT.R(value, out pid);
                // A pid other than 666666 rebinds PLC. With 666666 the PLC set before stays.
                if (pid != 666666) { PLC = pid; }
            }
        }

        [Category("GARSATEC")]
        [Description("字符串类型读取的长度")]
        public uint 字符串长度 { get { return len; } set { len = value; } }

        [Category("GARSATEC")]
        [Description("数值的小数位数")]
        public uint 小数位数 { get { return dec; } set { dec = value; } }

        [Category("GARSATEC")]
        [Description("显示在值前面的文本")]
        public string 前缀 { get { return prefix; } set { prefix = value; } }

        [Category("GARSATEC")]
        [Description("显示在值后面的文本")]
        public string 后缀 { get { return suffix; } set { suffix = value; } }

        [Category("GARSATEC")]
        [Description("字符串为空时显示的文本")]
        public string 空字符显示 { get { return nulltxt; } set { nulltxt = value; } }

        /// <summary>
        /// 监控地址读到的值
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ulong Value
        {
            get { return val; }
            set
            {
                // The raw value is stored for every 功能. OnClick starts the keypad from it even
                // when nothing is drawn here.
                val = value;
                // 字符串由 RH_LABOX_CTR 直接写 Text
                if (功能 == FunType.状态显示)
                {
                    // 状态显示 hands the value to TxtShow together with the 显示内容 table.
                    new PClass().TxtShow(this, 显示内容, val);
                }
                else if (功能 == FunType.数值显示 && 数据类型 != DatType.String && 数据类型 != DatType.SIEMENS_String)
                {
                    // Example: with 前缀 "T=", 小数位数 1 and 后缀 "°C", the display reads "T=" +
                    // formatted value + "°C". Only the numeric part depends on val.
                    string s = 前缀 + 数字键盘.数值文本(val, 小数位数, 数据类型.ToString()) + 后缀;
                    // Text is assigned only when it differs, so reading the same value again does
                    // not repaint.
                    if (s != Text) { Text = s; }
                }
            }
        }

        [Category("GARSATEC")]
        [Description("按状态显示的文本和颜色")]
        [Editor(typeof(ButtonTxt), typeof(UITypeEditor))]
        public Employee 显示内容 { get { return txt; } set { txt = value; } }

        [Category("GARSATEC")]
        [Description("点击时执行的功能")]
        public OpSet 开关功能 { get { return opset; } set { opset = value; } }

        /// <summary>
        /// 当前语言，由 PClass.UpLanguage 设置
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public uint 语言 { get { return lang; } set { lang = value; } }

        bool down = false;
        /// <summary>
        /// 有开关功能时按下/松开交给 DCON.Send_DtTab_Wdt
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Permission is checked only on press. down records that a 1 was sent, so a release 0
            // follows only a press that went out.
            if (开关功能.开关.Length > 0 && 权限修改.IsOperate(IDTxt, 安全级别))
            {
                down = true;
                new DCON().Send_DtTab_Wdt(this, 1);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (down)
            {
                // down is cleared before sending, so one press gives exactly one release.
                down = false;
                new DCON().Send_DtTab_Wdt(this, 0);
            }
        }

        /// <summary>
        /// 没有开关功能的显示标签：点击时按数据类型打开数字键盘或标准键盘，确定后写入监控地址
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // The guards short-circuit in this order, so a plain 标签 or a switch label never
            // resolves ACT. An address of one character or less counts as none.
            if (开关功能.开关.Length > 0 || 功能 == FunType.标签 || ACT.Length <= 1 || !权限修改.IsOperate(IDTxt, 安全级别)) { return; }
            if (数据类型 == DatType.String || 数据类型 == DatType.SIEMENS_String)
            {
                // AKEY is a shared instance and is not disposed here. InPsd is therefore set on
                // every use rather than kept from the previous caller.
                标准键盘 K = 标准键盘.AKEY;
                K.InPsd = 0;
                K.Txt = REG.GET_STRING((int)PLC, ACT, (int)字符串长度, 数据类型.ToString());
                if (K.ShowDialog() == DialogResult.OK)
                {
                    string t = K.Txt;
                    // 补 0 到字符串长度，清掉原来较长的字符串
                    if (数据类型 == DatType.String) { t = (t + new string('\0', (int)字符串长度)).Substring(0, (int)字符串长度); }
                    new DCON().SendValue((int)PLC, ACT, 数据类型.ToString(), t);
                }
                return;
            }
            using (数字键盘 N = new 数字键盘())
            {
                N.Txt = 数字键盘.数值文本(val, 小数位数, 数据类型.ToString());
                ulong v;
                // Input is written only on OK and only when it parses for the type. Text that
                // fails to parse is dropped without a message.
                if (N.ShowDialog() == DialogResult.OK && 数字键盘.文本数值(N.Txt, 小数位数, 数据类型.ToString(), out v))
                {
                    new DCON().Send_TabShow_Wdt(this, v);
                }
            }
        }
    }
}
