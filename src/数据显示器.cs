using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 数据显示器：显示监控地址的值，输入的值经 DCON.Send_DtShow_Wdt 写回。
    /// </summary>
    public class 数据显示器 : TextBox
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public enum DatType : int
        {
            /// <summary>
            /// The names are passed as text to 数字键盘.数值文本, 数字键盘.文本数值 and DCON.SendValue, so renaming
            /// a value changes how it is handled.
            /// </summary>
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
            // Resolved once and cached. Changing 监控地址 or PLC later does not resolve the address
            // again.
            get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, Addr); } return ACTADDR; }
        }

        string idtxt = "";
        uint level = 0;
        uint plc = 0;
        DatType type = DatType.UINT16;
        string Addr = "";
        /// <summary>
        /// The default string length is 20.
        /// </summary>
        uint len = 20;
        uint dec = 0;
        ulong val = 0;
        string oldtxt = "";

        public 数据显示器()
        {
            // 值只能经数字键盘或标准键盘输入
            ReadOnly = true;
            // ReadOnly turns the box grey. This restores the normal input background.
            BackColor = System.Drawing.SystemColors.Window;
        }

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
                // A pid of 666666 leaves PLC as it is. Any other pid replaces it.
                if (pid != 666666) { PLC = pid; }
            }
        }

        [Category("GARSATEC")]
        [Description("字符串类型读取的长度")]
        public uint 字符串长度 { get { return len; } set { len = value; } }

        [Category("GARSATEC")]
        [Description("数值的小数位数")]
        public uint 小数位数 { get { return dec; } set { dec = value; } }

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
                // Stored even for string types, which only skip the text update.
                val = value;
                // 字符串由 RH_TBOX_CTR 直接写 Text
                if (数据类型 == DatType.String || 数据类型 == DatType.SIEMENS_String) { return; }
                string s = 数字键盘.数值文本(val, 小数位数, 数据类型.ToString());
                // Text is assigned only when the string changes, so identical reads do not
                // repaint.
                if (s != OLDTXT) { Text = OLDTXT = s; }
            }
        }

        /// <summary>
        /// 上次显示的字符串，相同时不再刷新 Text
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OLDTXT { get { return oldtxt; } set { oldtxt = value; } }

        /// <summary>
        /// 点击时按数据类型打开数字键盘或标准键盘，确定后写入监控地址
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // With no resolved address, a click does nothing. IsOperate may prompt for a login
            // first.
            if (ACT.Length <= 1 || !权限修改.IsOperate(IDTxt, 安全级别)) { return; }
            if (数据类型 == DatType.String || 数据类型 == DatType.SIEMENS_String)
            {
                // The keyboard is one shared instance. InPsd is reset so it is not left in
                // password mode.
                标准键盘 K = 标准键盘.AKEY;
                K.InPsd = 0;
                K.Txt = Text;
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
                // The pad starts with the shown value, so confirming it unchanged writes that
                // value back.
                N.Txt = Text;
                ulong v;
                // Nothing is written on cancel or when the text is not a number.
                if (N.ShowDialog() == DialogResult.OK && 数字键盘.文本数值(N.Txt, 小数位数, 数据类型.ToString(), out v))
                {
                    new DCON().Send_DtShow_Wdt(this, v);
                }
            }
        }
    }
}
