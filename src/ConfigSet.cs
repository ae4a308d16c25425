using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace GARSATEC
{
    /// <summary>
    /// CONFIG.通讯配置 的编辑器
    /// </summary>
    public class ConfigSet : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return value;
        }
    }
}
