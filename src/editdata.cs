/*
 * Supplies three property-grid editors that open a project file or folder with its associated
 * program instead of editing the value. EDITTXT and EDITAVR first create the DATA folder and, if
 * the file is missing, a spreadsheet with a header row; OPWORKDIR opens the release folder itself.
 * Each returns the value unchanged and shows CONFIG.SLNERR when something fails.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using System.Drawing.Design;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;

namespace GARSATEC
{
    class EDITTXT : UITypeEditor
    {
        /// <summary>
        /// The modal style makes the property grid show a button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                string url = new FILE().GETRELEASEDIR() + "\\DATA\\文本.xls";
                string dir = Path.GetDirectoryName(url);
                if (!Directory.Exists(dir) && dir.Length > 0)
                {
                    Directory.CreateDirectory(dir);
                }
                // The text table, with sheet "文本列表", an id column and eight language columns, is
                // created only when the file is missing, so an existing table is never
                // overwritten.
                if (File.Exists(url) == false)
                {
                    //文本表文件不存在 ，创建
                    new JUDGE_DIR().CreateExcelFile(url, "文本列表", new string[] { "编号", "语言1", "语言2", "语言3", "语言4", "语言5", "语言6", "语言7", "语言8" });
                }
                new Process()
                {
                    StartInfo = { FileName = url }
                }.Start();


            }
            catch (Exception e)
            {
                MessageBox.Show(CONFIG.SLNERR, CONFIG.GEV("打开工程姿势不对！"));
            }
            // The property keeps its old value; the editor only opens the file.
            return value;
        }
    }
    class OPWORKDIR : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                new Process()
                {
                    // Opens the release directory itself rather than a file in it.
                    StartInfo = { FileName = new FILE().GETRELEASEDIR() }
                }.Start();

            }
            catch (Exception e)
            {
                MessageBox.Show(CONFIG.SLNERR, CONFIG.GEV("打开工程姿势不对！"));
            }
            return value;
        }
    }
    class EDITAVR : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                string url = new FILE().GETRELEASEDIR() + "\\DATA\\VAR.xls";
                string dir = Path.GetDirectoryName(url);
                if (!Directory.Exists(dir) && dir.Length > 0)
                {
                    Directory.CreateDirectory(dir);
                }
                // The variable table is created only when missing, with sheet "TAB" and four
                // columns: PLC, 变量, 地址 and 备注.
                if (File.Exists(url) == false)
                {
                    //VAR变量表文件不存在 ，创建
                    new JUDGE_DIR().CreateExcelFile(url, "TAB", new string[] { "PLC", "变量", "地址", "备注" });
                }
                new Process()
                {
                    StartInfo = { FileName = url }
                }.Start();

            }
            catch (Exception e)
            {
                MessageBox.Show(CONFIG.SLNERR, CONFIG.GEV("打开工程姿势不对！"));
            }
            return value;
        }
    }

}
