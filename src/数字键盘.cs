using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 数字键盘：数据显示器和标签输入数值用。Txt 为输入框的文字，确定后 ShowDialog 返回 OK。
    /// </summary>
    public class 数字键盘 : Form
    {
        TextBox box = new TextBox();

        public 数字键盘()
        {
            Text = "数字键盘";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            // Four key columns of 60 and five rows of 50 (the input row plus four key rows), plus
            // a 10 margin, giving 250×260.
            ClientSize = new Size(4 * 60 + 10, 5 * 50 + 10);
            box.Font = new Font(Font.FontFamily, 16);
            box.TextAlign = HorizontalAlignment.Right;
            box.SetBounds(5, 8, 4 * 60, 36);
            Controls.Add(box);
            // 每行四个键：数字、小数点、负号，退格、清除、取消和确定
            string[] keys = { "7", "8", "9", "←", "4", "5", "6", "C", "1", "2", "3", "-", "0", ".", "Esc", "Enter" };
            for (int i = 0; i < keys.Length; i++)
            {
                Button b = new Button();
                b.Text = keys[i];
                b.TabStop = false;
                b.Font = new Font(Font.FontFamily, 12);
                // Keys fill four per row. For "6" (i = 6), that is column 2, row 1, at x = 125, y
                // = 105.
                b.SetBounds(5 + i % 4 * 60, 55 + i / 4 * 50, 56, 46);
                b.Click += new EventHandler(KEY_Click);
                Controls.Add(b);
                // This makes the keyboard's Enter and Esc keys act like the on-screen keys.
                if (keys[i] == "Enter") { AcceptButton = b; }
                if (keys[i] == "Esc") { CancelButton = b; }
            }
            // Selecting everything on open lets the first key replace the old value.
            Shown += (s, e) => { box.Focus(); box.SelectAll(); };
        }

        /// <summary>
        /// 输入框的文字：打开前设为当前值，确定后读回
        /// </summary>
        public string Txt { get { return box.Text; } set { box.Text = value; } }

        void KEY_Click(object sender, EventArgs e)
        {
            string k = ((Button)sender).Text;
            if (k == "Enter") { DialogResult = DialogResult.OK; return; }
            if (k == "Esc") { DialogResult = DialogResult.Cancel; return; }
            if (k == "C") { box.Text = ""; }
            else if (k == "←")
            {
                // 有选中的文字时删掉选中的，否则删掉最后一个字符
                if (box.SelectionLength > 0) { box.SelectedText = ""; }
                else if (box.Text.Length > 0) { box.Text = box.Text.Substring(0, box.Text.Length - 1); }
            }
            else
            {
                // 打开时整段选中，所以第一个键代替原来的值
                box.SelectedText = k;
            }
            // The caret goes to the end after every key. From then on, keys append instead of
            // replacing.
            box.SelectionStart = box.Text.Length;
            box.SelectionLength = 0;
        }

        /// <summary>
        /// 读到的值按数据类型和小数位数变成显示的文字；UuValue 不认识的 64 位和日期时间在这里处理。
        /// </summary>
        internal static string 数值文本(ulong val, uint dec, string type)
        {
            if (type == "UINT64" || type == "INT64")
            {
                // INT64 reads the same bits as signed, so ulong.MaxValue shows as -1. With val
                // 12345 and dec 2, the text is "123.45".
                decimal d = type == "UINT64" ? (decimal)val : (decimal)(long)val;
                return (d / (decimal)Math.Pow(10, dec)).ToString("F" + dec);
            }
            if (type == "DateTime")
            {
                // PC时间保存地址 写入的是 DateTime.Ticks
                try { return new DateTime((long)val).ToString("yyyy-MM-dd HH:mm:ss"); }
                catch (Exception) { return ""; }
            }
            // Every other type name is handed to UuValue.
            return new PClass().UuValue(val, dec, type);
        }

        /// <summary>
        /// 输入的文字按数据类型和小数位数变成要写入的寄存器值（有符号数取其补码，F32 取浮点数的位）。
        /// 文字不是数值时返回 false。
        /// </summary>
        internal static bool 文本数值(string txt, uint dec, string type, out ulong val)
        {
            // val is 0 whenever false is returned.
            val = 0;
            if (type == "F32")
            {
                float f;
                if (!float.TryParse(txt, out f)) { return false; }
                // Stores the raw float bits. For example, 1.5 becomes 0x3FC00000.
                val = BitConverter.ToUInt32(BitConverter.GetBytes(f), 0);
                return true;
            }
            if (type == "DateTime")
            {
                DateTime t;
                if (!DateTime.TryParse(txt, out t)) { return false; }
                // The same Ticks form that 数值文本 reads back.
                val = (ulong)t.Ticks;
                return true;
            }
            decimal d;
            if (!decimal.TryParse(txt, out d)) { return false; }
            try
            {
                // 小数位数为 1 时 "12.5" 写入 125
                long n = (long)Math.Round(d * (decimal)Math.Pow(10, dec));
                // Math.Round on decimal rounds halves to even, so "0.25" with 1 decimal gives 2.
                // Negative values keep their two's complement in the target width, so -1 as INT16
                // becomes 0xFFFF.
                if (type == "INT16") { val = (ushort)(short)n; }
                else if (type == "INT32") { val = (uint)(int)n; }
                else if (type == "UINT32") { val = (uint)n; }
                else if (type == "UINT64" || type == "INT64") { val = (ulong)n; }
                else { val = (ushort)n; }
            }
            catch (OverflowException) { return false; }
            return true;
        }
    }
}
