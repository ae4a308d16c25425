/*
 * Creates the folders the program needs beside its executable, and creates a worksheet in an Excel
 * file through the Jet OLE DB provider. LOAD runs TECH and then DATA, and each creates its
 * subfolder under the startup path only when it is absent. CreateExcelFile does not depend on
 * those folders: it makes the target file's directory itself and then issues a CREATE TABLE
 * statement against the workbook.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace GARSATEC
{
    public class JUDGE_DIR
    {
        public void LOAD()
        {
            TECH();
            DATA();
        }
        public void TECH()
        {

            string dir = System.Windows.Forms.Application.StartupPath + "/TECH";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
        public void DATA()
        {
            string dir = System.Windows.Forms.Application.StartupPath + "\\DATA";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
        public void EDIT_DATA()
        {
            string dir = System.Windows.Forms.Application.StartupPath + "\\DATA";
        }
        public void	报警()
		{
           EDIT_DATA();            
        }
		
        public void	IO()
		{
		    EDIT_DATA();          			
		}
		
        public void	文本()
		{
		    EDIT_DATA();            
		}
        /// <summary>
        /// Every column is typed VARCHAR. With table Sheet1 and columns A and B, the command
        /// becomes " CREATE TABLE Sheet1 (A  VARCHAR,B  VARCHAR)".
        /// </summary>
        public void CreateExcelFile(string 文件路径, string 表名称, string[] 列)
        {
            try
            {
                string dir = Path.GetDirectoryName(文件路径);
                // A bare file name gives an empty directory, which the length test skips, so no
                // folder is created.
                if (!Directory.Exists(dir) && dir.Length > 0)
                {
                    Directory.CreateDirectory(dir);
                }
                string strCon = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + 文件路径 + "; Extended Properties=Excel 8.0;";
                string strCom = " CREATE TABLE ";
                strCom += 表名称;
                strCom += " (";
                for (int i = 0; i < 列.Length; i++)
                {
                    // An empty column name ends the method before any connection is opened, so
                    // nothing is created.
                    if(列[i].Length==0) return;
                    string dataType = " VARCHAR" + (i < 列.Length - 1 ? "," : ")");
                    strCom += 列[i] + " " + dataType;
                }
                System.Data.OleDb.OleDbConnection myConn;
                myConn = new System.Data.OleDb.OleDbConnection();
                    myConn.ConnectionString = strCon;
                System.Data.OleDb.OleDbCommand myCmd = new System.Data.OleDb.OleDbCommand();
                myCmd.Connection = myConn;
                myCmd.CommandText = strCom;
                // The using blocks dispose the command and the connection even when Open or
                // ExecuteNonQuery throws, and the exception then reaches the catch below.
                using (myConn)
                using (myCmd)
                {
                    myConn.Open();
                    myCmd.ExecuteNonQuery();
                    myConn.Close();
                }
            }
            catch (Exception err)
            {
                // Any error is shown in a message box whose caption comes from CONFIG.GEV.
                MessageBox.Show(err.ToString(), CONFIG.GEV("CreateExcelFile"));
            }
        }
    }
}
