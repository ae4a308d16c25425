/*
 * Holds the HMI runtime configuration in a designer component. Most settings live in static fields
 * behind instance properties, so values set on the dropped component in the designer are visible
 * to the rest of the program through CONFIG's statics. START must run once, after the form's
 * screen panel exists: it loads the PLC and variable configuration, creates the configured screens
 * and scans their controls, then starts a 100 ms timer. Each timer tick expires tooltips, shows or
 * hides screens from PLC words, writes the PC time and random values to PLC addresses, and toggles
 * the heartbeat bit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Timers;
using System.Threading;

namespace GARSATEC
{
    [ToolboxBitmap(typeof(CONFIG), "图标.Settings.bmp")]
    public class CONFIG:Component
    {
        [DllImport("User32.dll", EntryPoint = "GetDC")]
        public static extern IntPtr GetDC(IntPtr hWnd); //获取设备上下文对象,用于进行GraphicsDC类的初始化操作

        /// <summary>
        /// True when pointers are 8 bytes, that is, when the process runs as 64-bit.
        /// </summary>
        public static bool Is64bit() //是否64位
        {
            return IntPtr.Size == 8;
        }
        /// <summary>
        /// Returns the OLE DB provider prefix for a connection string: ACE 12.0 in a 64-bit process
        /// and Jet 4.0 otherwise, because Jet has no 64-bit provider.
        /// </summary>
        public static String Is64Str() //是否64位 字符化
        {
            if (IntPtr.Size == 8) return "Provider=Microsoft.ACE.OLEDB.12.0;";
            else return "Provider=Microsoft.Jet.OLEDB.4.0;";
        }
        /// <summary>
        /// OLE DB (Excel and Access files) needs the Windows Jet/ACE provider. Mono's OleDb throws
        /// in its constructor and again in its finalizer, which ends the process.
        /// </summary>
        public static bool HasOleDb()
        {
            // The Mono.Runtime type exists only under Mono, so Type.GetType returns null and this
            // is true on the .NET Framework.
            return Type.GetType("Mono.Runtime") == null;
        }
        public static String SLNERR = "由于打开工程方式不对！不可以在VS里打开工程，请先关闭VS软件，找到工程文件夹里的**.sln文件，双击**.sln文件打开工程！"+Environment.CurrentDirectory;
        private static String version = "5.05";
        public static String TESTTXT = "";
        /// <summary>
        /// For example, GEV("X") returns "GARSATEC VER 5.05 X".
        /// </summary>
        public static String GEV(String STR) //获取内部信息 
        {
            return "GARSATEC VER " + version  + " " + STR;
        }
        public enum KEYSHOWType : int
        { 无 = 0, 从左到右 = 1, 从右到左 = 2, 从上到下 = 3, 从下到上 = 4, 中心展开 = 5, 淡入淡出 = 6 }
        public enum LOGType : int
        { 用户登录 = 0, 快速登录 = 1}
        /// <summary>
        /// Its Elapsed handler touttime runs on a thread-pool thread, not the UI thread, which is
        /// why UI changes from it go through BeginInvoke.
        /// </summary>
        private System.Timers.Timer ToolTipTouttime = new System.Timers.Timer(100);
        /// <summary>
        /// Counted in 100 ms ticks while a tip is shown; touttime clears the tips once it passes
        /// 30, that is, on the 31st tick, about 3.1 s.
        /// </summary>
        private int ToolTipTime = 0; //提示语存在时间
        public static int RPWD;
        public static Boolean ISMAIN = true;
        public static Boolean ISLOAD = false;
        /// <summary>
        /// Set once when the component is constructed; 工作目录 falls back to FILE.WORKDIR when it is
        /// empty.
        /// </summary>
        private String GWR = new FILE().GETRELEASEDIR();
        public static String InAddrTxt = "";
        public CONFIG()
        {


        }
        [Category("CONFIG")] //定义属性的名称
        [Description("显示控件的版本号")] //属性输入框上面的说明
        public String 版本
        {
            get
            {
                return version;
            }
        }
        public String LTXT = "点击编辑"; //文字显示框里的文字。用来设置编辑界面里字符处理
        public String VTXT = "点击编辑"; //变量显示框变量。用来设置编辑界面里变量处理
        public String 心跳位 = ""; //定义需要判定的通讯状态的心跳位
        public KEYSHOWType 键盘弹出修改 = KEYSHOWType.中心展开;
        public static int[] PLC_OFF = new int[256]; //监控地址的偏移量
        public static Type[] TYPES;

        /// <summary>
        /// Order matters here: the PLC list is loaded before PlcCount is read, TYPES and
        /// PClass.CTRL are set before ADDCTR creates the screens, and the timer is enabled only
        /// after the screens and jumpbit[0] exist, because touttime uses all of them.
        /// </summary>
        public void START( Control MCTR,Type[] T,PControl.AX UE)  //将类参数传入到公共类
        {
            // A file name of two characters or fewer skips XML loading, and the designer value or
            // the default entry in MOD_IP_PORT_COM is kept.
            if (configurl.Length > 2) XML.LOAD_PLC_CONFIG(MOD_IP_PORT_COM, configurl);
            PlcCount = MOD_IP_PORT_COM.Length;
            VAR.LOAD();
            TYPES = T;  //获取当前窗口的所有类列表

            new JUDGE_DIR().LOAD();  // 判断载入目录

            PClass.CTRL = MCTR;  //获取当前窗体的panel
            // RunOne is called only when multiple instances are not allowed.
            if (!multirun) SYS.RunOne(); //判定运行次数
        

            // Each of the 256 offset slots gets an empty list before the control scan, so no slot
            // is left null.
            for (int i = 0; i < 256; i++ )
            {
                COM.XOFFSET[i] = new List<int[]>();
                COM.YOFFSET[i] = new List<int[]>();
                COM.MOFFSET[i] = new List<int[]>();
                COM.DOFFSET[i] = new List<int[]>();
            }

            ADDCTR(PClass.CTRL);  //加载所有画面

            new PControl().WFindControl(PClass.CTRL, UE); // 扫描所有控件的元素
            // Only slot 0 is filled here; touttime toggles every non-empty slot whose index is
            // below the number of configured connections.
            jumpbit[0] = 心跳位; //心跳位由定时器在PLC 0上取反
            ToolTipTouttime.Elapsed += new ElapsedEventHandler(touttime); //启动定时器
            ToolTipTouttime.Enabled = true; //开启定时器
            // Only its constructor runs; the instance is not kept.
            new LICENSE(); //显示是什么密码功能
            标准键盘.注销时间 = nottime; //快速登录注销时间
            LoadLanguage();  //加载语言
            // Run restriction applies only when an address longer than one character is set and
            // the restriction type is not 无效.
            if (运行限制.地址.Length > 1)
            {
                if (运行限制.限制类型.ToString() != "无效")
                    new Cryptos(运行限制);
            }

            // Opens one Modbus TCP server per entry, each mapping a PLC number to a port; a
            // missing IP or a missing mapping array opens none.
            if (MODBUS_TCP服务器设置 != null && !string.IsNullOrEmpty(MODBUS_TCP服务器设置.服务器IP地址) && MODBUS_TCP服务器设置.设置端口对应的PLC != null)
            {
                for (int i = 0; i < MODBUS_TCP服务器设置.设置端口对应的PLC.Length; i++ )
                {
                    new ModbusTCP().Open((int)MODBUS_TCP服务器设置.设置端口对应的PLC[i].PLC, (int)MODBUS_TCP服务器设置.设置端口对应的PLC[i].端口号);
                }
            }

            new PClass().Speech("");
            
            // The thread is created with default settings, so it is a foreground thread.
            new Thread(new RTSQL().RTIM).Start(); //开启实时数据库库同步脚本保存线程
        }

        /// <summary>
        /// Centers the logo on the panel: for a 1024-wide panel and a 200-wide logo, x = 512 - 100
        /// = 412.
        /// </summary>
        public void SHL() //top层界面
        {
            HMILOGO logo = new HMILOGO();
            PClass.CTRL.Controls.Add(logo);
            logo.BringToFront(); //把它移动到顶层

            int x = PClass.CTRL.Width / 2 - logo.Width / 2;
            int y = PClass.CTRL.Height / 2 - logo.Height / 2;
            logo.Location = new Point(x, y); //调整位置到最中间
        }

        /// <summary>
        /// Either condition alone returns true: the license manager reports design time, or the
        /// host process is named devenv.
        /// </summary>
        public static bool IsDesingMode()  //检查是否在设计模式下
        {
            bool designMode = false;

            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                designMode = true;
            }
            else if (Process.GetCurrentProcess().ProcessName == "devenv")
            {
                designMode = true;
            }

            return designMode;
        }

        public void RWD()
        {
           
        }
        /// <summary>
        /// An empty or non-numeric value fails TryParse and leaves PClass.Language unchanged.
        /// </summary>
        private void LoadLanguage() //加载语言
        {
            String lang = new PClass().RUData("Language");
            UInt32 langcode = 0;
            if (UInt32.TryParse(lang, out langcode))
            {
                PClass.Language = langcode;
            }
        }

        /// <summary>
        /// Several ticks can run at the same time on different pool threads if one takes longer
        /// than 100 ms.
        /// </summary>
        public void touttime(object source, System.Timers.ElapsedEventArgs e) //定时器100MS中断一次
        {
            if (PClass.TipState)
            {
                ToolTipTime = ToolTipTime + 1; //提示语存在时间自动递增
                if (ToolTipTime > 30)
                {
                    // Tip removal is queued on the UI thread, because controls must not be touched
                    // from the timer thread.
                    PClass.CTRL.BeginInvoke(new MethodInvoker(PClass.Tip.RemoveAll)); //超时后删除掉所有显示框
                    ToolTipTime = 0;
                    PClass.TipState = false;
                }
            }
            SHOWCTR(); //控制画面显示和隐藏

            //PC时间保存地址值写入
            if (PC时间保存地址 != null)
            {
                if (PC时间保存地址.Length > 0)
                {
                    for (int i = 0; i < PC时间保存地址.Length; i++)
                    {
                        if (PC时间保存地址[i].地址.Length > 1)
                            REG.SEND_LWord((int)PC时间保存地址[i].PLC, PC时间保存地址[i].地址, (UInt64)DateTime.Now.Ticks);
                    }
                }
            }

            //PC随机数保存地址写入
            if (随机数保存地址 != null)
            {
                if (随机数保存地址.Length > 0)
                {
                    for (int i = 0; i < 随机数保存地址.Length; i++)
                    {
                        // Random.Next treats Max as exclusive, so the defaults 0 and 65535 give 0
                        // to 65534. If Min is greater than Max, Next throws
                        // ArgumentOutOfRangeException, which escapes this timer handler.
                        // One generator for all addresses (new ones made in one tick share a seed);
                        // ticks can overlap, so it is locked.
                        Int32 RM; lock (RND) RM = RND.Next(随机数保存地址[i].Min, 随机数保存地址[i].Max);
                        // The INT16 path keeps only the low 16 bits: with a Max above 65536, an RM
                        // of 70000 would be sent as 4464.
                        UInt16 WD = (UInt16)RM;
                        // A negative RM wraps when cast, so -1 is sent as 4294967295.
                        UInt32 DW = (UInt32)RM;

                        if (随机数保存地址[i].地址.Length > 1)
                        {
                            if (随机数保存地址[i].数据类型.ToString() == "INT16")
                            {
                                REG.SEND_WDs((int)随机数保存地址[i].PLC, 随机数保存地址[i].地址, new ushort[] { WD });
                            }
                            else
                            {
                                REG.SEND_DWord((int)随机数保存地址[i].PLC, 随机数保存地址[i].地址, DW);
                            }
                        }
                    }
                }
            }

            if (通讯配置 != null)
            {
                // JMPCT is one counter shared by all entries and advanced once per entry, so with
                // a single active entry it counts 1 to 10 over ten ticks and the eleventh tick
                // resets it and sends the toggle, once every 11 ticks of 100 ms.
                for (int i = 0; i < jumpbit.Length; i++)
                {
                    if (jumpbit[i] != null && i < 通讯配置.Length) //判定PLC号小于环境连接数量
                    {
                        if (jumpbit[i].Length > 1)
                        {
                            if (JMPCT < 10) //1000MS操作一次
                            {
                                JMPCT = JMPCT + 1;
                            }
                            else
                            {
                                JMPCT = 0;
                                DCON.Send_Control(0, jumpbit[i], "反转", "");
                            }
                        }
                    }
                }
            }
        }

        

        [Browsable(true)] //设置此属性在属性窗口显示
        [Category("CONFIG")] //定义属性的名称
        [Description("设置报警的PLC监控地址及报警的文本内容。当然也包括各种语言")] //属性输入框上面的说明
        [Editor(typeof(EDITTXT), typeof(System.Drawing.Design.UITypeEditor))]  //定义属性编辑窗口
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] //定义为一个组合属性
        public String 文本列表
        {
            get { return this.LTXT; }
        }
        [Browsable(true)] //设置此属性在属性窗口显示
        [Category("CONFIG")] //定义属性的名称
        [Description("设置报警的PLC监控地址及报警的文本内容。当然也包括各种语言")] //属性输入框上面的说明
        [Editor(typeof(EDITAVR), typeof(System.Drawing.Design.UITypeEditor))]  //定义属性编辑窗口
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] //定义为一个组合属性
        public String 变量列表
        {
            get { return this.VTXT; }
        }

        [Browsable(true)] //设置此属性在属性窗口显示
        [Category("CONFIG")] //定义属性的名称
        [Description("打开工作目录")] //属性输入框上面的说明
        [Editor(typeof(OPWORKDIR), typeof(System.Drawing.Design.UITypeEditor))]  //定义属性编辑窗口
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] //定义为一个组合属性
        public String 工作目录
        {
            get 
            { 
                // An empty release directory from construction falls back to the shared
                // FILE.WORKDIR.
                if (GWR != "")return GWR; else return FILE.WORKDIR;
            }
        }

        [Browsable(true)] //设置此属性在属性窗口显示
        [Category("CONFIG")] //定义属性的名称
        [Description("菜鸟终结者【一键诊断】")] //属性输入框上面的说明
        [Editor(typeof(EaKeyDgn), typeof(System.Drawing.Design.UITypeEditor))]  //定义属性编辑窗口
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] //定义为一个组合属性
        public String 一键诊断
        {
            get { return "点击开始诊断"; }
        }

        [Category("CONFIG")] //定义属性的名称
        [Description("一些默认保存和调用的数据路径")] //属性输入框上面的说明
        public String 数据路径
        {
            get { return DataUrl; }
            set { DataUrl = value; }
        }
        [Category("CONFIG")]
        [Description("GARSATEC 每0.5秒将心跳位地址的值取反一次，PLC可以监控此位判断通讯是否正常。")]
        private static String DataUrl = "D:\\";
        /// <summary>
        /// Set by START from the length of MOD_IP_PORT_COM after any XML file has been loaded.
        /// </summary>
        public static int PlcCount = 0; //控件里的PLC连接数量就等于通讯的PLC数量
        /// <summary>
        /// Indexed by PLC number; touttime skips null entries and entries of one character or less.
        /// </summary>
        public static String[] jumpbit = new String[255];//需要跳动的心跳位
        public static int SlaveNumber = 32; //Modbus的主机会同时通讯32个PLC

 
        private static String mainhmiip = "";
        /// <summary>
        /// Backed by a static field, so every CONFIG instance reads and writes the same value.
        /// </summary>
        public String MAIN_HMI_IP
        {
            get { return mainhmiip; }
            set { mainhmiip = value; }
        }

        /// <summary>
        /// Like the other static-backed properties, setting this on any instance changes it for
        /// all; touttime reads it through the instance property.
        /// </summary>
        private static PC_DATETIME_ADDR[] PCDTA;
        [Category("CONFIG")] //定义属性的名称
        [Description("系统会实时将PC的时间写入当前地址")]
        public PC_DATETIME_ADDR[] PC时间保存地址
        {
            get { return PCDTA; }
            set { PCDTA = value; }
        }
        public static DBCON[] dbcon;
[Category("CONFIG")] //定义属性的名称
        [Description("系统会实时将PC的时间写入当前地址")]
        public DBCON[] 数据库连接
        {
            get { return dbcon; }
            set { dbcon = value; }
        }
        /// <summary>
        /// Per instance, unlike most state here, and shared by all heartbeat entries within one
        /// tick.
        /// </summary>
        int JMPCT = 0;
        /// <summary>
        /// One generator locked in touttime, since overlapping ticks would otherwise call Next
        /// concurrently.
        /// </summary>
        Random RND = new Random();
        private static PC_RANDOM_ADDR[] random;
        [Category("CONFIG")] //定义属性的名称
        [Description("系统会实时将随机数写入当前地址")]
        public PC_RANDOM_ADDR[] 随机数保存地址
        {
            get { return random; }
            set { random = value; }
        }

        private static Boolean multirun;
        [Category("CONFIG")] //定义属性的名称
        [Description("允许同时运行多个程序,还是只允许程序运行一次")]
        public Boolean 允许同时运行多个程序
        {
            get { return  multirun; }
            set { multirun = value; }
        }

        public MODBUS_TCP_SERVER MODBUS_TCP服务器设置;
        public static String configurl = "";
        public String 通讯配置文件名
        {
            get { return configurl; }
            set { configurl = value; }
        }

        //私有变量及对象赋值
        public static String[] MOD_IP_PORT_COM = new String[] { "ANY_MODBUS_TCP;192.168.10.10;502" };
        [Browsable(true)] //设置此属性在属性窗口显示
        [Category("CONFIG")] //定义属性的名称
        [Description("PLC通讯配置")] //属性输入框上面的说明
        [Editor(typeof(ConfigSet), typeof(System.Drawing.Design.UITypeEditor))]  //定义属性编辑窗口
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] //定义为一个组合属性
        public String[] 通讯配置 
        {
            get { return MOD_IP_PORT_COM; } //获取显示的通讯配置
            set 
            {
                for (int i = 0; i < value.Length; i++)
                {
                    String[] vss = value[i].Split(';');
                    if (vss[0].IndexOf("_MODBUS_TCP") > -1 && vss.Length<3)
                    {
                        MessageBox.Show("请输入ModbusTCP设备类型！", "提示！");
                        return;
                    }
                }
                MOD_IP_PORT_COM = value;
            }
        }

        [Browsable(true)] //设置此属性在属性窗口显示
        [Category("CONFIG")] //定义属性的名称
        [Description("编辑用户密码")] //属性输入框上面的说明
        [Editor(typeof(UserPwdEdit), typeof(System.Drawing.Design.UITypeEditor))]  //定义属性编辑窗口
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] //定义为一个组合属性
        public String 编辑用户密码
        {
            get { return "编辑"; }
        }

        private PAGE_CONFIG[] pconfig;
        private uint nottime=0;
        [Category("CONFIG")] //定义属性的名称
        [Description("画面配置\r\n画面名称、显示位置")]
        public PAGE_CONFIG[] 画面
        {
            get { return pconfig; }
            set { pconfig = value; }
        }

        public static LOGType log_type = LOGType.快速登录;
        [Category("CONFIG")] //定义属性的名称
        [Description("用户登录:需要同时输入用户名和密码。快速登录:只需要输入密码")]
        public LOGType 登录方式
        {
            get { return log_type; }
            set { log_type = value; }
        }
        [Category("CONFIG")] //定义属性的名称
        [Description("在快速登录模式下,用户在多少时间内没有任何操作将会注销登录的权限.")]
        public uint 快速登录注销时间
        {
            get { return nottime; }
            set { nottime = value; }
        }

        /// <summary>
        /// Creates one hidden UserControl for each configured screen whose name matches a type's
        /// full name, as returned by Type.ToString. The type needs a parameterless constructor and
        /// must derive from UserControl, or the cast throws.
        /// </summary>
        private void ADDCTR(Control MAINCTR) //增加用户的控制块
        {
            if (pconfig != null)
            {
                //获取当前窗口的所有元素列表
                foreach (Type tp in TYPES)
                {
                    for (int i = 0; i < pconfig.Length; i++)
                    {
                        if (tp.ToString() == pconfig[i].画面名称)
                        {
                            //实例化类型
                            UserControl page = (UserControl)Activator.CreateInstance(tp);
                            pconfig[i].OBJ = page;
                            MAINCTR.Controls.Add(page);
                            page.Visible = false; //初次隐藏
                            page.Location = pconfig[i].显示位置;
                            // Stops at the first matching entry, so when two entries share a
                            // screen name only the first gets an instance and the other keeps a
                            // null OBJ, which SHOWCTR skips.
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A screen is visible only while its monitored word equals 画面显示监控值. Visible is only
        /// changed when it actually changes, on the UI thread (this runs on the timer's thread).
        /// </summary>
        private void SHOWCTR() //控制显示的界面块
        {
            if (pconfig != null)
            {
                for (int i = 0; i < pconfig.Length; i++)
                {
                    if (pconfig[i].OBJ != null)
                    {
                        // Compares the live word of the entry's PLC with the configured value on
                        // every 100 ms tick.
                        if (REG.GET_WORD((int)pconfig[i].PLC, pconfig[i].监控地址) == pconfig[i].画面显示监控值)
                        {
                            // Visible is read on the timer thread, while Show and Hide are queued
                            // to the UI thread, so a change already queued may be queued again on
                            // the next tick.
                            if (!pconfig[i].OBJ.Visible)pconfig[i].OBJ.BeginInvoke(new MethodInvoker(pconfig[i].OBJ.Show));
                        }
                        else
                        {
                            if (pconfig[i].OBJ.Visible) pconfig[i].OBJ.BeginInvoke(new MethodInvoker(pconfig[i].OBJ.Hide));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static, so the run restriction that START passes to Cryptos is the one set on any
        /// instance.
        /// </summary>
        public static limits limits = new limits();
        /// <summary>
        /// 填入要写入PLC的限制次数或时间的地址，地址占用双字
        /// </summary>
        [Category("GARSATEC")] //定义属性的名称
        [Description("填入要写入PLC的限制次数或时间的地址，地址占用双字")]
        [ToolboxItem(true)]
        [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
        public limits 运行限制
        {
            get { return limits; }
            set { limits = value; }
        }
        public static KEYSHOWType KEYtype = KEYSHOWType.中心展开; 
    }

    /// <summary>
    /// One random-value target: the PLC number, the address, the word size and the Min and Max
    /// bounds that touttime passes to Random.Next.
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class PC_RANDOM_ADDR
    {
        public enum DatType : int
        {
            INT16 = 0,
            INT32
        }
        uint plc = 0;
        String ADDR = ""; //地址
        DatType DataType = DatType.INT16;//数据类型
        /// <summary>
        /// With these defaults touttime writes values from 0 to 65534, because Max is exclusive.
        /// </summary>
        int min = 0; int max = 65535;

        public uint PLC { get { return plc; } set { plc = value; } }
        public String 地址 { get { return ADDR; } set { ADDR = value; } }
        public DatType 数据类型 { get { return DataType; } set { DataType = value; } }
        /// <summary>
        /// Shows an item as PLC and address, for example 1:D100.
        /// </summary>
        public override string ToString() { return PLC + ":" + 地址; }
        public int Min { get { return min; } set { min = value; } }
        public int Max { get { return max; } set { max = value; } }
    }
}
