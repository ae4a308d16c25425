/*
 * Holds a designer-editable settings object that ties a chart series to a device address, and a
 * helper that installs a font and builds Code 128 B barcode text. Setting 起始地址 sends the typed
 * text through VAREDIT.R, stores the returned address, and may also replace PLC. ACT builds the
 * actual variable name from PLC and HDADDR with VAR.GADDR on first read and caches it. The font
 * helper only copies and registers the font when it is not already in the Windows fonts folder.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.IO;
using System.Management;

namespace GARSATEC
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid show this object as an expandable node;
    /// members marked Browsable(false) stay hidden there.
    /// </summary>
    [System.ComponentModel.ToolboxItem(true)]
    [System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class 设置
    {
        /// <summary>
        /// 数据量
        /// </summary>
        public enum DatType
        {
            /// <summary>
            /// 16位
            /// </summary>
            INT16,

            /// <summary>
            /// 32位
            /// </summary>
            INT32
        }

        string ACTADDR = "";
        /// <summary>
        /// 实际变量名
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string ACT
        {
            // The result is cached once it is non-empty, so later changes to PLC or HDADDR do not
            // change ACT; an empty result is recomputed on every read.
            get { if (ACTADDR.Length <= 0) { return ACTADDR = new VAR().GADDR((int)PLC, HDADDR); } return ACTADDR; }
        }

        /// <summary>
        /// 变量名
        /// </summary>
        string na = "";
        string Addr = "";

        /// <summary>
        /// 起始地址
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string HDADDR
        {
            get { return Addr; }
            // Unlike 起始地址, this setter stores the text as given and leaves PLC untouched.
            set { Addr = value;}
        }
        /// <summary>
        /// 起始地址
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Editor(typeof(StringText), typeof(System.Drawing.Design.UITypeEditor))]
        public string 起始地址
        {
            get {return Addr;}
            set {
                uint pid;
                // 设置有专用变量的地址送到PLC绑定设置
                Addr = VAREDIT.R(value, out pid);
                // A returned pid of 666666 keeps the current PLC; any other pid replaces it.
                if (pid != 666666) { PLC = pid; }
            }
        }
        uint plc;
        /// 绑定的PLC或设备编号
        [DescriptionAttribute("设置绑定的PLC或设备编号")]
        [System.ComponentModel.Category("GARSATEC")]
        public uint PLC{get { return plc; } set { plc = value; }}

        uint LEN;
        DatType DataType;

        /// <summary>
        /// Starts as a one-element array so Y轴数值 is not null before it is assigned.
        /// </summary>
        int[] y=new int[1];
        System.Windows.Forms.DataVisualization.Charting.SeriesChartType charttype = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;


        /// <summary>
        /// 数据类型
        /// </summary>
        public DatType 数据类型 {  get { return DataType; } set { DataType = value; } }
        /// <summary>
        /// 变量名称
        /// </summary>
        public string Name { get { return na; } set { na = value; } }
        /// <summary>
        /// 地址长度
        /// </summary>
        public uint 地址长度 { get { return LEN; } set { LEN = value; } }
        /// <summary>
        /// Y轴数值
        /// </summary>
        public int[] Y轴数值 { get { return y; } set { y = value; } }
        /// <summary>
        /// 曲线的样式
        /// </summary>
        public System.Windows.Forms.DataVisualization.Charting.SeriesChartType ChartType { get { return charttype; } set { charttype = value; } }

    }

    internal class 字体
    {
        //安装字体
        #region 字体库安装
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern int WriteProfileString(string lpszSection,string lpszKeyName, string lpszString);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);
        [System.Runtime.InteropServices.DllImport("gdi32")]
        public static extern int AddFontResource(string lpFileName);
        /// <summary>
        /// File.Copy throws if msyh.ttf is missing from the startup folder; when the target file
        /// already exists nothing is copied or registered.
        /// </summary>
        void installFont() //安装字体
        {
            string fontsFolder = System.Environment.GetEnvironmentVariable("windir") + "\\fonts/";//获取Fonts的路径
            string fontfile = "MSYH.TTF";//字体文件名
            string fontname = "MSYH";//字体显示名称
            string filepath = fontsFolder + @"\" + fontfile;//设置拷贝到fonts的路径
            if (!System.IO.File.Exists(filepath)) //判断是否存在该字体文果件
            {
                System.IO.File.Copy(System.Windows.Forms.Application.StartupPath + "\\msyh.ttf", filepath);//复制字体到fonts文件夹下
                AddFontResource(filepath);//引用新安装的字体
                // 0xffff is HWND_BROADCAST and 0x001D is WM_FONTCHANGE, so all top-level windows
                // are told the font list changed.
                SendMessage(0xffff, 0x001d, 0, 0);//与windows发送信息，告诉Windows有新的字体安装了
                WriteProfileString("fonts", fontname + "(TrueType)", fontfile);//使用WriteProfileString方法在win.ini文件中写字体处理
            }
        }

        /// <summary>
        /// Adds the Code 128 check character: start value 104 plus each character's code value
        /// times its 1-based position, modulo 103. Printable characters use code minus 32; control
        /// characters use code plus 64.
        /// </summary>
        public string GetCode128B(string inputData)
        {

            int sum = 104;
            for (int i = 0; i < inputData.Length; i++)
            {
                if (inputData[i] >= ' ')
                {
                    sum = sum + ((inputData[i] - 32) * (i + 1));
                }
                else
                {
                    sum = sum + ((inputData[i] + 64) * (i + 1));
                }
            }

            sum = sum % 103;

            // Values 0 to 94 become characters 32 to 126, values 95 to 102 become 195 to 202.
            // Example "A": 104 + 33×1 = 137, 137 % 103 = 34, character 66 ('B').
            if (sum < 95)

                sum = sum + 32;

            else

                sum = sum + 100;


            // The data itself is not re-encoded; it is placed between character 204 and the check
            // character, followed by character 206.
            return (Convert.ToChar(204).ToString() + inputData.ToString() + Convert.ToChar(sum).ToString() + Convert.ToChar(206).ToString());

        }
        #endregion

    }
}
