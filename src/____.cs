using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// Toolbox icon comes from an embedded resource; no default event is set.
    /// </summary>
    [ToolboxBitmap(typeof(日期时间), "图标.DateTime.bmp")]
    [DefaultEvent("")]
    public class 日期时间 : Label
    {

        public 日期时间()
            : base()
        {
        }



    }

}
