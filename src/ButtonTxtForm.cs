using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 编辑控件显示内容（Employee）的窗口，由 ButtonTxt 打开：每行一个状态，8 种语言的文本、
    /// 文字颜色、背景颜色（双击选颜色）、最小值、最大值。
    /// </summary>
    public class ButtonTxtForm : Form
    {
        Employee emp;
        ComboBox sw = new ComboBox();
        NumericUpDown dfid = new NumericUpDown();
        DataGridView grid = new DataGridView();
        /// <summary>
        /// Cells are read by position. Indexes 8 and 9 are the colour cells and 10 and 11 are min
        /// and max, in both the constructor and GetEmployee.
        /// </summary>
        static readonly string[] COLS = { "Txt0", "Txt1", "Txt2", "Txt3", "Txt4", "Txt5", "Txt6", "Txt7", "TxtColor", "BkColor", "MinVal", "MaxVal" };

        public ButtonTxtForm(Employee 显示内容)
        {
            emp = 显示内容;
            Text = "显示内容";
            ClientSize = new Size(900, 360);
            StartPosition = FormStartPosition.CenterParent;
            Label L1 = new Label { Text = "状态切换条件", Location = new Point(8, 12), AutoSize = true };
            sw.DropDownStyle = ComboBoxStyle.DropDownList;
            sw.Items.AddRange(Enum.GetNames(typeof(Employee.STSW)));
            sw.SelectedItem = emp.状态切换条件.ToString();
            sw.SetBounds(100, 8, 160, 24);
            Label L2 = new Label { Text = "默认状态文本ID", Location = new Point(280, 12), AutoSize = true };
            // Raised so a large ulong ID fits; assigning a Value above Maximum would throw.
            dfid.Maximum = decimal.MaxValue;
            dfid.Value = emp.默认状态文本ID;
            dfid.SetBounds(390, 8, 80, 24);
            grid.SetBounds(8, 40, 884, 276);
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            foreach (string c in COLS) { grid.Columns.Add(c, c); }
            // A null state array is shown as an empty table.
            ST_SW_IF[] sts = emp.状态文本 ?? new ST_SW_IF[0];
            foreach (ST_SW_IF st in sts)
            {
                int r = grid.Rows.Add(st.Txt0, st.Txt1, st.Txt2, st.Txt3, st.Txt4, st.Txt5, st.Txt6, st.Txt7,
                    ColorTranslator.ToHtml(st.TxtColor), ColorTranslator.ToHtml(st.BkColor), st.MinVal.ToString(), st.MaxVal.ToString());
                // The cell background previews the colour named in the cell.
                grid.Rows[r].Cells[8].Style.BackColor = st.TxtColor;
                grid.Rows[r].Cells[9].Style.BackColor = st.BkColor;
            }
            grid.CellDoubleClick += new DataGridViewCellEventHandler(grid_CellDoubleClick);
            Button OK = new Button { Text = "确定", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            OK.SetBounds(730, 324, 75, 28);
            Button ESC = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            ESC.SetBounds(815, 324, 75, 28);
            AcceptButton = OK;
            CancelButton = ESC;
            Controls.AddRange(new Control[] { L1, sw, L2, dfid, grid, OK, ESC });
        }

        void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the two colour columns open a picker; header clicks (row -1) are ignored.
            if (e.RowIndex < 0 || (e.ColumnIndex != 8 && e.ColumnIndex != 9)) { return; }
            DataGridViewCell c = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            ColorDialog cd = new ColorDialog();
            cd.Color = c.Style.BackColor;
            if (cd.ShowDialog() == DialogResult.OK)
            {
                c.Value = ColorTranslator.ToHtml(cd.Color);
                c.Style.BackColor = cd.Color;
            }
        }

        /// <summary>
        /// 编辑后的显示内容，由表格的行组成
        /// </summary>
        public Employee GetEmployee
        {
            get
            {
                // Every read builds a new Employee, and the object passed to the constructor is
                // never modified.
                Employee E = new Employee();
                E.状态切换条件 = (Employee.STSW)Enum.Parse(typeof(Employee.STSW), (string)sw.SelectedItem);
                E.默认状态文本ID = (ulong)dfid.Value;
                System.Collections.Generic.List<ST_SW_IF> sts = new System.Collections.Generic.List<ST_SW_IF>();
                foreach (DataGridViewRow r in grid.Rows)
                {
                    // The blank entry row at the bottom is not a state.
                    if (r.IsNewRow) { continue; }
                    string[] v = new string[COLS.Length];
                    // Empty cells become "" so the parsing below never sees null.
                    for (int i = 0; i < v.Length; i++) { v[i] = (r.Cells[i].Value ?? "").ToString(); }
                    ST_SW_IF st = new ST_SW_IF { Txt0 = v[0], Txt1 = v[1], Txt2 = v[2], Txt3 = v[3], Txt4 = v[4], Txt5 = v[5], Txt6 = v[6], Txt7 = v[7] };
                    // 颜色写成 #RRGGBB 或颜色名，空的保留默认颜色
                    if (v[8].Length > 0) { st.TxtColor = ColorTranslator.FromHtml(v[8]); }
                    // FromHtml throws on unrecognised text, which makes this getter throw.
                    if (v[9].Length > 0) { st.BkColor = ColorTranslator.FromHtml(v[9]); }
                    ulong n;
                    // Text that is not a non-negative integer leaves the ST_SW_IF default in
                    // place.
                    if (ulong.TryParse(v[10], out n)) { st.MinVal = n; }
                    if (ulong.TryParse(v[11], out n)) { st.MaxVal = n; }
                    sts.Add(st);
                }
                E.状态文本 = sts.ToArray();
                return E;
            }
        }
    }
}
