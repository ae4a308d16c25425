/*
 * Lets a window be dragged by its body and remembers where it ends up. MouseDown hands the drag to
 * the system move command, then stores the window rectangle under THIS_POINT_X_Y through PClass.
 * LOAD_CTR_MOVE reads that entry back and moves the window there.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GARSATEC
{
    class CTR_MOVE
    {
        [DllImport("user32.dll")]
        public static extern int MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool BRePaint);
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();
        [DllImportAttribute("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_MOVE = 0xF010;
        public const int HTCAPTION = 0x0002;
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        public static extern int GetWindowRect(IntPtr hwnd, ref System.Drawing.Rectangle lpRect);
        public void LOAD_CTR_MOVE(IntPtr Handle)
        {
            try
            {
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
                // GetWindowRect fills a Win32 RECT, so the Rectangle's Width and Height fields
                // receive the right and bottom edges. Subtracting X and Y gives the real size:
                // left 100 and right 500 give 400.
                GetWindowRect(Handle, ref rect);
                string[] pos = new PClass().RUData("THIS_POINT_X_Y").Split(',');
                // Only the first two saved fields are used. An entry with fewer fields leaves the
                // window in place, and non-numeric text lands in the catch.
                if (pos.Length > 1)
                    MoveWindow(Handle, Convert.ToInt32(pos[0]), Convert.ToInt32(pos[1]), rect.Width - rect.X, rect.Height - rect.Y, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public void MouseDown(IntPtr Handle)
        {
            ReleaseCapture();//释放鼠标捕获   
            // The call returns after the drag ends, so the rect
            // saved next is the final position.
            SendMessage(Handle, WM_SYSCOMMAND, SC_MOVE | HTCAPTION, 0);//拖动   
            SAVE_CTR_MOVE(Handle);
        }
        private static void SAVE_CTR_MOVE(IntPtr Handle)
        {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
            GetWindowRect(Handle, ref rect);
            // Saved as "x,y,width,height", with the size corrected as in LOAD_CTR_MOVE.
            new PClass().WUData("THIS_POINT_X_Y", rect.X.ToString() + "," + rect.Y.ToString() + "," + (rect.Width - rect.X).ToString() + "," + (rect.Height - rect.Y).ToString());
        }
    }
}
