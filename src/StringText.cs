using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GARSATEC
{
    /// <summary>
    /// 地址的编辑器，文本为 "地址&lt;CF/&gt;PLC编号"，由 VAREDIT.R 拆开
    /// </summary>
    public class StringText : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Without the editor service, for example outside a designer, the value is returned
            // unchanged.
            if (editorService == null) { return value; }
            // 对象的 PLC 属性是地址绑定的 PLC，窗口里一起改
            PropertyDescriptor P = context.Instance == null ? null : TypeDescriptor.GetProperties(context.Instance)["PLC"];
            Form F = new Form { Text = "地址", ClientSize = new Size(300, 110), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false };
            // A non-string value throws on this cast.
            TextBox A = new TextBox { Text = (string)value ?? "" };
            A.SetBounds(60, 10, 230, 24);
            // The range is 0..255. A PLC value above 255 makes setting N.Value throw.
            NumericUpDown N = new NumericUpDown { Maximum = 255 };
            N.SetBounds(60, 40, 80, 24);
            if (P != null) { N.Value = Convert.ToDecimal(P.GetValue(context.Instance)); }
            Button OK = new Button { Text = "确定", DialogResult = DialogResult.OK };
            OK.SetBounds(130, 74, 75, 28);
            Button ESC = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            ESC.SetBounds(215, 74, 75, 28);
            F.AcceptButton = OK;
            F.CancelButton = ESC;
            F.Controls.AddRange(new Control[] { new Label { Text = "地址", Location = new Point(10, 13), AutoSize = true }, A,
                new Label { Text = "PLC", Location = new Point(10, 43), AutoSize = true }, N, OK, ESC });
            if (editorService.ShowDialog(F) != DialogResult.OK) { return value; }
            // Tells the designer the component changed, so the edit is kept.
            context.OnComponentChanged();
            // For example, address M10 with PLC 2 returns "M10<CF/>2".
            return P == null ? A.Text : A.Text + "<CF/>" + N.Value;
        }
    }
}
