using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 画面中间显示的标志，由 CONFIG.SHL 放到顶层
    /// </summary>
    public class HMILOGO : UserControl
    {
        public HMILOGO()
        {
            Size = new Size(240, 60);
            BackColor = Color.FromArgb(0, 64, 128);
            Label L = new Label();
            L.Dock = DockStyle.Fill;
            L.TextAlign = ContentAlignment.MiddleCenter;
            L.ForeColor = Color.White;
            L.Font = new Font(Font.FontFamily, 14, FontStyle.Bold);
            // Read once at construction, so a later change to this text does not update the label.
            L.Text = CONFIG.GEV("").Trim();
            Controls.Add(L);
        }
    }
}
