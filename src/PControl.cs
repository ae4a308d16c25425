/*
 * Binds a WinForms screen to PLC data and keeps it refreshed. WFindControl runs setup in a fixed
 * order: it counts shared serial ports, records each channel's name, walks the control tree to
 * register every display, label, button and picture that has a monitored address, builds a driver
 * per channel (OPCDLL, AB_M8XX_EIP, MQTTDLL or COM) chosen by that name, loads each channel's
 * binary file, and only then starts an 80 ms timer. Each tick, Rtheout queues READ_DAT for the
 * visible registered controls on the UI thread, saves the channel files flagged as changed and
 * raises UCODE. State is shared through static arrays indexed by channel number or registration
 * slot.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;

using System.Timers;
using System.Net.Sockets;
using MySql.Data.MySqlClient;

namespace GARSATEC
{
    public class PControl
    {
        public delegate void AX();
        /// <summary>
        /// Raised at the end of every timer tick, after changed files are saved; handlers run on
        /// the timer's thread, not the UI thread.
        /// </summary>
        public event AX UCODE;
        /// <summary>
        /// The three driver tables are indexed by channel position in CONFIG.MOD_IP_PORT_COM;
        /// WFindControl fills them only for the first 32 entries.
        /// </summary>
        public static AB_M8XX_EIP[] ECIP = new AB_M8XX_EIP[32];
        public static OPCDLL[] OPCDA = new OPCDLL[32];
        public static MQTTDLL[] MQTTC = new MQTTDLL[32];
        public COM[] com = new COM[CONFIG.MOD_IP_PORT_COM.Length];
        /// <summary>
        /// Collects labels and buttons as they are found, including labels that get no data
        /// registration.
        /// </summary>
        public static List<Control> PC_CTR = new List<Control>();
        public static string[] SEND_COMS = new string[100];
        /// <summary>
        /// CTRL and CTRL_Type are parallel: slot k holds a control and the refresh kind READ_DAT
        /// dispatches on, and N counts the filled slots.
        /// </summary>
        public static Control[] CTRL = new Control[20000];
        public static string[] SEND_TXT = new string[20000];
        public static uint[] PLCs = new uint[20000];
        public static string[] CTRL_Type = new string[20000];
        public static string[] SEND_WTxt = new string[100];
        public static int N = 0;
        public static string PLC_ADDR = "";
        #region
        /// <summary>
        /// Channel names, the first ';' field of each configuration entry; empty until WFindControl
        /// gives it 256 slots.
        /// </summary>
        public static String[] PNA = new String[0];
        private static System.Timers.Timer RefreshTime = new System.Timers.Timer(80);//刷新时间毫秒ms
        /// <summary>
        /// Indexed by serial port number, not by channel position.
        /// </summary>
        public static MCOM[] mcom = new MCOM[256];
        /// <summary>
        /// Counts how many channel entries name each serial port number. The number is the text
        /// between "COM=" and the first comma of the first field holding "COM=", and the search for
        /// that entry stops at that field or at a number that does not parse. An MCOM is built from
        /// that field only once the port's count passes one, so a port named by a single entry gets
        /// none here. A port number outside 0–255 throws, which is caught and shown in a message
        /// box.
        /// </summary>
        public void FIND_RTUS()
        {
            try
            {
                for (int i = 0; i < CONFIG.MOD_IP_PORT_COM.Length; i++)//通讯协议设置
                {
                    String[] MD = CONFIG.MOD_IP_PORT_COM[i].Split(';');
                    for (int j = 0; j < MD.Length; j++)
                    {
                        int IP_PT = 0;
                        if (MD[j].IndexOf("COM=") > -1)//COM通讯配置
                        {
                            if (!int.TryParse(MD[j].Split(',')[0].Replace("COM=", ""), out IP_PT))
                                break;
                            MCOM.SCOUNT[IP_PT]++;
                            if (MCOM.SCOUNT[IP_PT] > 1 && mcom[IP_PT] == null)
                            {
                                mcom[IP_PT] = new MCOM(MD[j]);
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(e.ToString(), CONFIG.GEV("FIND_RTUS()")); }
        }
        /// <summary>
        /// Must be called once with the top-level control before any refresh, because Rtheout and
        /// the RH_ methods read the PNA, CTRL and driver tables it fills.
        /// </summary>
        public void WFindControl(Control C, AX UE)
        {
            this.FIND_RTUS();
            this.UCODE += UE;
            PNA = new String[256];
            // Adds one send list per possible channel driver slot, matching the 32-entry driver
            // tables.
            for (int i = 0; i < 32; i++)
            {
                DCON.SENDList.Add(new List<String>());
            }
            for (int i = 0; i < CONFIG.MOD_IP_PORT_COM.Length; i++)
            {
                PNA[i] = CONFIG.MOD_IP_PORT_COM[i].Split(';')[0];
            }
            // UCODE handlers and file saves run on the timer's thread-pool thread; turning the
            // check off stops WinForms from throwing when such code touches controls.
            Form.CheckForIllegalCrossThreadCalls = false;
            PClass.Tip = new ToolTip();
            PClass.Tip.IsBalloon = true;
            PClass.SystemRun = true;
            权限修改.RAuthority();
            // Registration happens before SendTxtAdd and before the drivers exist, so CTRL is
            // complete by the time the timer starts.
            FindControl(C, C.Name);
            SendTxtAdd();

            // The name is tested for "OPC", then "CIP", then "MQTT"; any other name falls back to
            // a COM driver.
            for (int i = 0; i < CONFIG.MOD_IP_PORT_COM.Length && i < 32; i++)
            {
                if (PNA[i].IndexOf("OPC") > -1)
                {
                    String[] MD = CONFIG.MOD_IP_PORT_COM[i].Split(';');
                    if (MD[0] == "OPC_DA")
                    {
                        // OPC DA needs two parameter fields and OPC UA three; an entry with fewer
                        // gets no driver in its slot.
                        if (MD.Length >= 3)
                        {
                            OPCDA[i] = new OPCDLL(i, "OPC DA", MD[1] + ";" + MD[2]);
                        }
                    }
                    if (MD[0] == "OPC_UA")
                    {
                        if (MD.Length >= 4)
                        {
                            OPCDA[i] = new OPCDLL(i, "OPC UA", MD[1] + ";" + MD[2] + ";" + MD[3]);
                        }
                    }
                }
                else if (PNA[i].IndexOf("CIP") > -1)
                {
                    ECIP[i] = new AB_M8XX_EIP(i, CONFIG.MOD_IP_PORT_COM[i]);
                }
                else if (PNA[i].IndexOf("MQTT") > -1)
                {
                    MQTTC[i] = new MQTTDLL(i, CONFIG.MOD_IP_PORT_COM[i]);
                }
                else
                {
                    com[i] = new COM(i);
                }
                // Loads channel i's binary file; Rtheout writes it back through WBinFile when
                // REG.IS_UR_UP[i] is set.
                new PClass().RBinFile(i);
            }

            RefreshTime.Elapsed += new System.Timers.ElapsedEventHandler(Rtheout);
            RefreshTime.AutoReset = true;
            RefreshTime.Enabled = true;
        }
        /// <summary>
        /// Recursively registers known control types, matched by their ToString text. IDTxt is the
        /// chain of parent names plus the control's own name: for control D1 inside panel P1 on
        /// form Main, the recursion passes "MainP1" and D1 gets "MainP1D1". That identifier is what
        /// 权限修改.UpAuthority uses to set each control's security level.
        /// </summary>
        public static void FindControl(Control C, string IDTxt)
        {
            foreach (Control x in C.Controls)
            {
                if (x.ToString().IndexOf("GARSATEC.数据显示器") > -1)
                {
                    数据显示器 t = (数据显示器)x;
                    t.IDTxt = IDTxt + t.Name;
                    t.安全级别 = 权限修改.UpAuthority(t.IDTxt, t.安全级别);
                    FindSendComTxt(x, (Int32)(t.PLC), (t.数据类型.ToString().IndexOf("String") > -1) ? "字符显示器" :
                        "数据显示器", t.数据类型.ToString(), t.监控地址, t.字符串长度, "实时");
                }
                if (x.ToString().IndexOf("GARSATEC.标签") > -1)
                {
                    PC_CTR.Add(x);
                    标签 t = (标签)x;
                    t.IDTxt = IDTxt + t.Name;
                    t.安全级别 = 权限修改.UpAuthority(t.IDTxt, t.安全级别);
                    // A label whose 功能 is "标签" stays in PC_CTR but is not registered for reading.
                    if (t.功能.ToString() != "标签")
                        FindSendComTxt(x, (Int32)(t.PLC), (t.数据类型.ToString().IndexOf("String") > -1) ? "标签字符显示器" :
                     "标签", t.数据类型.ToString(), t.监控地址, t.字符串长度, "实时");
                }
                if (x.ToString().IndexOf("GARSATEC.按钮") > -1)
                {
                    PC_CTR.Add(x);
                    按钮 t = (按钮)x;
                    t.IDTxt = IDTxt + t.Name;
                    t.安全级别 = 权限修改.UpAuthority(t.IDTxt, t.安全级别);
                    // A button can take two slots, one for its indicator and one for its
                    // interlock, each only if that address is set.
                    FindSendComTxt(x, (Int32)(t.PLC), "按钮", t.指示类型.ToString(), t.指示灯地址, 0, "实时");
                    FindSendComTxt(x, (Int32)(t.PLC), "按钮互锁", t.互锁.互锁类型.ToString(), t.互锁.互锁地址, 0, "实时");
                }

                if (x.ToString().IndexOf("GARSATEC.图片") > -1)
                {
                    图片 g = (图片)x;
                    g.IDTxt = IDTxt + g.Name;
                    g.安全级别 = 权限修改.UpAuthority(g.IDTxt, g.安全级别);
                    FindSendComTxt(x, (Int32)(g.PLC), "图片", g.指示类型.ToString(),
                        g.指示灯地址, 0, "实时");
                }

                if (x.Controls.Count > 0)
                {
                    PControl.FindControl(x, IDTxt + x.Name);
                }
            }
        }
        /// <summary>
        /// Timer handler. With AutoReset on, a tick can start before the previous one finishes,
        /// because the UI refresh is only queued, not awaited.
        /// </summary>
        public void Rtheout(object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Registration fills CTRL from index 0 without gaps, so the first null ends the
                // scan. Hidden controls stay registered but are not read. The controls are refreshed
                // on the form's UI thread: Mono's libgdiplus cannot measure and draw text on two
                // threads at once.
                PClass.CTRL.BeginInvoke(new Action(() =>
                {
                    for (int i = 0; i < CTRL.Length; i++)
                    {
                        if (CTRL[i] != null)
                        {
                            if (CTRL[i].Visible == true)
                            {
                                READ_DAT(CTRL[i], CTRL_Type[i]);
                            }
                        }
                        else
                            break;
                    }
                }));
                // Runs on the timer thread while the queued UI refresh may still be pending.
                for (int i = 0; i < REG.IS_UR_UP.Length; i++)//REG.IS_UR_UP[i]为“true”或“false”判断,文件是否变动
                {
                    if (REG.IS_UR_UP[i] == true)
                    {
                        REG.IS_UR_UP[i] = false;
                        new PClass().WBinFile(i);//保存文件
                    }
                }
                if (UCODE != null)
                {
                    UCODE();
                }
            }
            catch (Exception) { new PClass().WErrTxt("Rtheout//更新控件显示"); }//写出错日志文件
        }
        #region
        /// <summary>
        /// Appends only when an address is present; entries are never removed, which keeps the
        /// gap-free order that Rtheout's scan depends on. Past 20000 registrations the array index
        /// throws.
        /// </summary>
        public static void FindSendComTxt(Control ctrl, int pid, string CType, string DType, string DAT_ADDR, UInt32 CHAR_LEN, string RefMode)
        {
            if (DAT_ADDR != "")
            {
                CTRL[N] = ctrl;
                CTRL_Type[N] = CType;
                N++;
            }
        }
        /// <summary>
        /// Exact match against SEND_COMS, scanning all 100 slots.
        /// </summary>
        public static bool FindAddr(string addr)
        {
            for (int i = 0; i < SEND_COMS.Length; i++)
            {
                if (SEND_COMS[i] == addr)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Merges PLC_ADDR with the error-history addresses from ErrLOAD into one sorted,
        /// duplicate-free list, then groups the "channel:address" entries by channel. For example
        /// "1:D100;0:M5;0:M5" sorts and dedupes to "0:M5;1:D100", and channel 0 collects M5.
        /// </summary>
        private void SendTxtAdd()
        {
            string DAT_ADDR = PLC_ADDR + new PClass().ErrLOAD();//PLC地址+错历史记录
            DAT_ADDR = DAT_ADDR.TrimEnd(';');
            string[] SENDT = DAT_ADDR.Split(';');
            Array.Sort(SENDT);
            List<string> list = new List<string>();
            for (int x = 0; x < SENDT.Length; x++)
            {
                if (!list.Contains(SENDT[x]))
                {
                    list.Add(SENDT[x]);
                }
            }
            DAT_ADDR = "";
            foreach (var addr in list)
            {
                DAT_ADDR = DAT_ADDR + addr + ";";
            }
            DAT_ADDR = DAT_ADDR.TrimEnd(';');
            SENDT = DAT_ADDR.Split(';');
            string addrText = "";
            for (int x = 0; x < CONFIG.MOD_IP_PORT_COM.Length; x++)
            {
                // FNBR's substring count is only an upper bound: "10:" also contains "0:", so
                // channel 0's array can be larger than needed, but never too small, because every
                // matching entry starts with "x:".
                String[] addrs = new string[FNBR(DAT_ADDR, x +":")];
                int addrCount = 0;
                for (int i = 0; i < SENDT.Length; i++)
                {
                    String[] ssd = SENDT[i].Split(':');
                    // Entries without exactly one ':' are skipped for every channel.
                    if ((ssd.Length == 2))
                    {
                        if (ssd[0] == x.ToString())
                        {
                            addrs[addrCount] = ssd[1];
                            addrText = addrText + ssd[1] + "-";
                            addrText = addrText + "\r\n";
                            addrCount++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counts non-overlapping occurrences of F in TXT from the length removed by Replace: in
        /// "0:M5;10:D1" with F "0:", 4 characters go, giving 2.
        /// </summary>
        private int FNBR(string TXT,string F)
        {
            return (TXT.Length - TXT.Replace(F, "").Length)/F.Length;
        }
        #endregion
        /// <summary>
        /// Dispatches by the kind stored at registration. Buttons registered for both indicator and
        /// interlock are refreshed twice per tick.
        /// </summary>
        public static void READ_DAT(Control CTR, string CTRL_Type)
        {
            try
            {
                // Each registered control is read by its own refresh; reading through REG also
                // puts its address on the poll list.
                if (CTRL_Type == "数据显示器" || CTRL_Type == "字符显示器") new PControl().RH_TBOX_CTR((数据显示器)CTR, ((数据显示器)CTR).数据类型.ToString());
                if (CTRL_Type == "标签" || CTRL_Type == "标签字符显示器") new PControl().RH_LABOX_CTR((标签)CTR, ((标签)CTR).数据类型.ToString());
                if (CTRL_Type == "按钮" || CTRL_Type == "按钮互锁") new PControl().RH_BUT_CTR((按钮)CTR);
                if (CTRL_Type == "图片") new PControl().RH_IMG_CTR((图片)CTR);
            }
            catch (Exception) { new PClass().WErrTxt("READ_DAT"); }
        }
        /// <summary>
        /// Reads both the indicator and the interlock whichever registration called it; an ACT of
        /// one character or less skips that read. LockValue keeps only the low 32 bits of the
        /// result.
        /// </summary>
        public void RH_BUT_CTR(按钮 CTR)
        {
            try
            {
                string ACT = "";
                string DType = "";
                ACT = CTR.ACT;
                if (ACT.Length > 1)
                {
                    DType = CTR.指示类型.ToString();
                    CTR.Value = new PControl().GetValue((int)CTR.PLC, ACT, DType);
                }
                ACT = CTR.互锁.ACT;
                if (ACT.Length > 1)
                {
                    DType = CTR.互锁.互锁类型.ToString();
                    CTR.LockValue = (UInt32)new PControl().GetValue((int)CTR.互锁.PLC, ACT, DType);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// CTRL_Type here is the data type text passed in by READ_DAT, not the registration kind.
        /// </summary>
        public void RH_LABOX_CTR(标签 CTR, string CTRL_Type)
        {
            try
            {
                string ACT = CTR.ACT;
                if (CTRL_Type != "String" && CTRL_Type != "SIEMENS_String")
                {
                    if (ACT.Length > 1)
                    {
                        CTR.Value = new PControl().GetValue((int)CTR.PLC, ACT, CTR.数据类型.ToString());
                    }
                }
                else
                {
                    if (ACT.Length > 1)
                    {
                        String Tx = REG.GET_STRING((int)CTR.PLC, ACT, (int)CTR.字符串长度, CTR.数据类型.ToString());
                        // An empty string read shows 空字符显示 between the prefix and suffix.
                        CTR.Text = CTR.前缀 + ((Tx.Length == 0) ? CTR.空字符显示 : Tx) + CTR.后缀;
                    }
                }
            }
            catch (Exception) { }
        }
        public void RH_TBOX_CTR(数据显示器 CTR, string CTRL_Type)
        {
            try
            {
                string ACT = CTR.ACT;
                if (CTRL_Type != "String" && CTRL_Type != "SIEMENS_String")
                {
                    if (ACT.Length > 1)
                    {
                        CTR.Value = new PControl().GetValue((int)CTR.PLC, ACT, CTR.数据类型.ToString());
                    }
                }
                else
                {
                    if (ACT.Length > 1)
                    {
                        String Tx = REG.GET_STRING((int)CTR.PLC, ACT, (int)CTR.字符串长度, CTR.数据类型.ToString());
                        // Text is assigned only when the string changes, with OLDTXT as the cache,
                        // so an unchanged value causes no repaint.
                        if (Tx != CTR.OLDTXT)
                        {
                            CTR.Text = CTR.OLDTXT = Tx;
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        public void RH_IMG_CTR(图片 CTR)
        {
            try
            {
                string ACT = CTR.ACT;
                if (ACT.Length > 1)
                {
                    string DType = CTR.指示类型.ToString();
                    CTR.Value = new PControl().GetValue((int)CTR.PLC, ACT, DType);
                }
            }
            catch (Exception) { }
        }
        #endregion
        /// <summary>
        /// Returns the raw value as an unsigned integer; unknown types and any exception yield 0.
        /// </summary>
        public ulong GetValue(int pid, string ADDR, string TYPE)
        {
            ulong VAU = 0;
            try
            {
                // For F32 on a channel that REG.IndexOfs matches against OPC or MQTT, the value
                // arrives as text. For example "12.50" gives 2 decimal digits and the integer
                // 1250, which go to FloatFormatInt32. A negative reading such as "-3.25" parses to
                // -325, which the unchecked cast to UInt32 turns into 4294966971. Text that does
                // not parse as an int falls through and returns 0.
                if (new REG().IndexOfs(PNA[pid], new string[] { "OPC", "MQTT" }) && TYPE == "F32")
                {
                    string VSTR = PNA[pid].IndexOf("MQTT") > -1 ? MQTTC[pid].GET_VAL(ADDR) : OPCDA[pid].GET_VAL(ADDR);
                    String[] DXT = VSTR.Split('.');
                    UInt32 XC = (UInt32)((DXT.Length)==2?DXT[1].Length:0);
                    int IFT = 0;
                    if(int.TryParse(VSTR.Replace(".",""),out IFT))
                    return (UInt32)new DCON().FloatFormatInt32((UInt32)(IFT),XC);
                }
                else if (TYPE == "Bit")
                {
                    VAU = Convert.ToUInt64(REG.GET_BIT(pid, ADDR));
                }
                else if (TYPE == "UINT16" || TYPE == "INT16")
                {
                    VAU = Convert.ToUInt64(REG.GET_WORD(pid, ADDR));
                }
                else if (TYPE == "UINT32" || TYPE == "INT32" || TYPE == "F32")
                {
                    VAU = REG.GET_DWORD(pid, ADDR);
                }
                else if (TYPE == "UINT64" || TYPE == "INT64" || TYPE == "DateTime")
                {
                    VAU = REG.GET_LWORD(pid, ADDR);
                }
            }
            catch (Exception) { new PClass().WErrTxt("GetValue"); }
            return VAU;
        }
    }
}
