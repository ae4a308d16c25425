using System;
using System.ComponentModel;
using System.Drawing.Design;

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
            return value;
        }
    }
}
