using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 画面打印：把画面画成图，按页边距缩放后打印或预览
    /// </summary>
    public class 打印机
    {
        /// <summary>
        /// Kept in a field because PD_PrintPage reads it. Each Printk call replaces it.
        /// </summary>
        Bitmap BMP;
        /// <summary>
        /// 打印 CS 指定的画面，preview 为 true 时只预览。CS 是画面的类型全名或控件名，空时打印整个主画面。
        /// </summary>
        public void Printk(string CS, bool preview)
        {
            // 触发器在定时器线程上调用，画图和对话框都放到界面线程
            if (PClass.CTRL.InvokeRequired)
            {
                // Invoke blocks until the print or preview on the UI thread has finished.
                PClass.CTRL.Invoke(new Action(() => Printk(CS, preview)));
                return;
            }
            try
            {
                // If CS names no control, the whole main screen is printed instead.
                Control C = (CS.Length > 0 ? FIND(PClass.CTRL, CS) : null) ?? PClass.CTRL;
                // 按屏幕上显示的样子取图：Mono 的 DrawToBitmap 不画子控件
                Rectangle R = C.RectangleToScreen(C.ClientRectangle);
                BMP = new Bitmap(R.Width, R.Height);
                // This copies screen pixels, so the control must be shown and uncovered while this
                // runs.
                using (Graphics G = Graphics.FromImage(BMP)) G.CopyFromScreen(R.Location, Point.Empty, R.Size);
                PrintDocument PD = new PrintDocument();
                PD.DocumentName = CS.Length > 0 ? CS : C.Text;
                PD.PrintPage += PD_PrintPage;
                // 没有打印机时 Mono 的预览窗口会停住，先报出来
                if (!PD.PrinterSettings.IsValid) throw new InvalidPrinterException(PD.PrinterSettings);
                if (preview)
                {
                    new PrintPreviewDialog() { Document = PD }.ShowDialog();
                }
                else
                {
                    PD.Print();
                }
            }
            catch (Exception ERR)
            {
                MessageBox.Show(ERR.Message, CONFIG.GEV("打印机"));
            }
        }

        Control FIND(Control P, string CS)
        {
            foreach (Control x in P.Controls)
            {
                // ToString on a Type gives its full name, so CS must be the namespace-qualified
                // name. The search is depth-first, and the first hit wins.
                if (x.GetType().ToString() == CS || x.Name == CS) return x;
                Control y = FIND(x, CS);
                if (y != null) return y;
            }
            return null;
        }

        void PD_PrintPage(object sender, PrintPageEventArgs e)
        {
            Rectangle M = e.MarginBounds;
            // k is capped at 1, so the image is shrunk to fit but never enlarged. For example, a
            // 1200×800 image on 800×1000 margins gives k = 0.667 and prints at 800×533.
            float k = Math.Min(1f, Math.Min((float)M.Width / BMP.Width, (float)M.Height / BMP.Height));
            e.Graphics.DrawImage(BMP, M.X, M.Y, BMP.Width * k, BMP.Height * k);
        }
    }
}
