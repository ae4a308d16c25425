using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 报警窗口：每 500 ms 列出通讯报警（Messages）和报警表（PClass.ErrTable）里位为 1 的报警。
    /// 报警表每行：PLC、地址、各语言的报警文本（第 2 列起，按 PClass.Language 取，缺的取第 2 列）。
    /// </summary>
    public class 报警窗口 : UserControl
    {
        /// <summary>
        /// 每个PLC一条通讯报警，"" 表示通讯正常；COM 收到有效应答时清空，超时时写入超时文本。
        /// </summary>
        public static string[] Messages = Enumerable.Repeat("", 256).ToArray();

        ListBox list = new ListBox();
        Timer tim = new Timer();

        public 报警窗口()
        {
            list.Dock = DockStyle.Fill;
            list.ForeColor = System.Drawing.Color.Red;
            list.IntegralHeight = false;
            Controls.Add(list);
            tim.Interval = 500;
            tim.Tick += new EventHandler(TIM);
            tim.Enabled = true;
        }

        void TIM(object sender, EventArgs e)
        {
            // While the system is stopped, the list keeps whatever it last showed.
            if (!PClass.SystemRun) { return; }
            List<string> txt = new List<string>();
            // Bounded by both PlcCount and the 256 slots of Messages.
            for (int i = 0; i < CONFIG.PlcCount && i < Messages.Length; i++)
            {
                if (Messages[i] != "") { txt.Add(Messages[i]); }
            }
            DataTable T = PClass.ErrTable;
            // A table without a third column has no alarm text, so none of its rows are listed.
            for (int i = 0; i < T.Rows.Count && T.Columns.Count > 2; i++)
            {
                int pid;
                // A PLC cell that does not parse reads as PLC 0.
                int.TryParse(T.Rows[i][0].ToString(), out pid);
                if (REG.GET_BIT(pid, T.Rows[i][1].ToString()) == 1)
                {
                    // Text columns start at column 2. Language 1 reads column 3, and a language
                    // without its own column falls back to column 2.
                    int c = 2 + (int)PClass.Language;
                    txt.Add(T.Rows[i][c < T.Columns.Count ? c : 2].ToString());
                }
            }
            // 内容不变时不重画
            if (!txt.SequenceEqual(list.Items.Cast<string>()))
            {
                list.BeginUpdate();
                list.Items.Clear();
                list.Items.AddRange(txt.ToArray());
                list.EndUpdate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the timer stops the ticks once the control is gone.
            if (disposing) { tim.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
