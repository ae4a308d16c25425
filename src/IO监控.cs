using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// IO监控：IO地址的每个位画成一个灯（1 为绿色），每 200 ms 读一次。
    /// </summary>
    public class IO监控 : UserControl
    {
        uint lang = 0;
        uint plc = 0;
        string[] addrs = new string[0];
        ushort[] vals = new ushort[0];
        Timer tim = new Timer();

        public IO监控()
        {
            DoubleBuffered = true;
            BorderStyle = BorderStyle.FixedSingle;
            tim.Interval = 200;
            tim.Tick += new EventHandler(TIM);
            tim.Enabled = true;
        }

        /// <summary>
        /// 当前语言，由 PClass.UpLanguage 设置
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public uint 语言 { get { return lang; } set { lang = value; Invalidate(); } }

        [Category("GARSATEC")]
        [Description("设置绑定的PLC或设备编号")]
        public uint PLC { get { return plc; } set { plc = value; } }

        [Category("GARSATEC")]
        [Description("监控的位地址")]
        public string[] IO地址 { get { return addrs; } set { addrs = value; } }

        void TIM(object sender, EventArgs e)
        {
            // No PLC reads while the system is stopped; the lamps keep their last values.
            if (!PClass.SystemRun) { return; }
            ushort[] v = new ushort[addrs.Length];
            // A changed address count forces a repaint even when every value matches.
            bool up = v.Length != vals.Length;
            for (int i = 0; i < addrs.Length; i++)
            {
                v[i] = REG.GET_BIT((int)PLC, new VAR().GADDR((int)PLC, addrs[i]));
                if (!up && v[i] != vals[i]) { up = true; }
            }
            // Replaced on every tick so OnPaint always sees one value per address.
            vals = v;
            if (up) { Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.DrawString(语言 == 0 ? "IO监控" : "IO Monitor", Font, Brushes.Black, 4, 4);
            // 每列 70 像素、每行 24 像素，从标题下面排起
            int rows = Math.Max(1, (Height - 28) / 24);
            // Rows per column = (Height - 28) / 24, at least 1. For example, Height 100 gives 3
            // rows, so the fourth address starts a second column at x=74.
            for (int i = 0; i < addrs.Length; i++)
            {
                int x = 4 + i / rows * 70;
                int y = 28 + i % rows * 24;
                // The length check covers painting before the first tick or after IO地址 has grown.
                g.FillEllipse(i < vals.Length && vals[i] != 0 ? Brushes.Lime : Brushes.DarkGray, x, y, 16, 16);
                g.DrawEllipse(Pens.Black, x, y, 16, 16);
                g.DrawString(addrs[i], Font, Brushes.Black, x + 20, y + 1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the timer stops ticks that would otherwise read a disposed control.
            if (disposing) { tim.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
