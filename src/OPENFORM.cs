using System;
using System.Windows.Forms;
using System.Drawing;

namespace GARSATEC
{
    public class OPENFORM
    {
        public void OPEN(string NA, int TYPE)
        {
            try
            {
                Form showForm = new PClass().GET_FORM(NA);

                if (showForm != null)
                {
                    // Centre the form on the pointer, then clamp it inside the working area of the
                    // pointer's screen. A 400-wide form with the pointer at x=100 gives -100,
                    // clamped to the area's left edge.
                    Rectangle rect = Screen.GetWorkingArea(System.Windows.Forms.Cursor.Position);
                    Point p = System.Windows.Forms.Cursor.Position;
                    int xx = p.X - showForm.Width / 2;
                    int yy = p.Y - showForm.Height / 2;
                    if (xx < rect.Left) { xx = rect.Left; }
                    if (yy < rect.Top) { yy = rect.Top; }
                    // The upper clamp runs last, so a form wider than the area starts left of it.
                    if (xx > rect.Right - showForm.Width) { xx = rect.Right - showForm.Width; }
                    if (yy > rect.Bottom - showForm.Height) { yy = rect.Bottom - showForm.Height; }
                    showForm.Left = xx;
                    showForm.Top = yy;


                    // Text is switched before the form is shown, so it never appears in the old
                    // language.
                    PClass.UpLanguage(showForm); //语言切换
                    // TYPE 0 opens modally; any other value opens modelessly.
                    if (TYPE == 0) { showForm.ShowDialog(); }
                    else { showForm.Show(); }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.ToString(), "OPENFORM"); }
        }
        public void OPEN(string NA, Point p)
        {
            try
            {
                Form showForm = new PClass().GET_FORM(NA);
                if (showForm != null)
                {
                    // The form is shown first and then moved 10 px left of the point.
                    showForm.Show();
                    showForm.Left = p.X - 10; showForm.Top = p.Y;

                }
            }
            catch (Exception ex) { MessageBox.Show(ex.ToString(), "OPENFORM"); }
        }
    }


}
