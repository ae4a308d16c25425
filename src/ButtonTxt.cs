using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace GARSATEC
{
    class ButtonTxt : UITypeEditor
    {
        /// <summary>
        /// Modal style makes the property grid show a "..." button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Types are matched by full name; a value that is not an Employee, or null, is handed
            // back unchanged and no dialog opens.
            if (value != null && value.GetType().ToString() == typeof(Employee).ToString())
            {
                IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (editorService != null)
                {
                    ButtonTxtForm form = new ButtonTxtForm((Employee)value);
                    if (editorService.ShowDialog(form) == DialogResult.OK)
                    {
                        context.OnComponentChanged();//对对象值进行修改了
                        return form.GetEmployee;//返回表单中对Employee做的修改
                    }
                    else return value;
                }
            }
            return value;
        }
    }
}
