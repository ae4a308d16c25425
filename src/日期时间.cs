/*
 * A label that shows the local date and time, refreshed each second by a Windows Forms timer it
 * owns and disposes with itself.
 */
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

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the handler can set Text
        /// directly.
        /// </summary>
        System.Windows.Forms.Timer tim = new System.Windows.Forms.Timer();
        /// <summary>
        /// 每秒显示一次当前的日期和时间
        /// </summary>
        public 日期时间()
            : base()
        {
            // Set at once so the label is not blank before the first tick.
            Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            tim.Interval = 1000;
            tim.Tick += (s, e) => { Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); };
            tim.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is released only on explicit disposal, not from the finalizer path.
            if (disposing) { tim.Dispose(); }
            base.Dispose(disposing);
        }



    }

}
