using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace GARSATEC
{
    /// <summary>
    /// CONFIG.通讯配置 的编辑器：打开 UpConfig
    /// </summary>
    public class ConfigSet : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            UpConfig UC = new UpConfig();
            UC.ShowDialog();
            // If the dialog reports no update, the property keeps its old value.
            return UC.ISUP ? CONFIG.MOD_IP_PORT_COM : value;
        }
    }
}
