using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.Text;
using System.Collections.Generic;
using System.Timers;

namespace GARSATEC
{
    /// <summary>
    /// 通讯设置，需要处理的数据
    /// </summary>
    public class COM
    {
        public int PORT = 0;
        public int PlcNumber = 0;
        /// <summary>
        /// These are per-PLC tables shared by all instances and indexed by PLC number, so pid must
        /// be 0–255.
        /// </summary>
        public static List<int[]>[] XOFFSET = new List<int[]>[256];
        public static List<int[]>[] YOFFSET = new List<int[]>[256];
        public static List<int[]>[] MOFFSET = new List<int[]>[256];
        public static List<int[]>[] DOFFSET = new List<int[]>[256];
        public static string[,] XBNAME = new string[256, 2];
        public static string[,] YBNAME = new string[256, 2];
        public static string[,] MBNAME = new string[256, 2];
        public static string[,] DBNAME = new string[256, 2];
        public static bool[] IS02MOD = new bool[256];
        public static bool[] ISDIRECTADDR = new bool[256];
        public static bool[] IS_DB_MAXEND = new bool[256];
        public static bool[] IS_DW_MAXEND = new bool[256];
        public static byte[] SN = new byte[256];
        public static int[] OUTTIM = new int[256];
        public static int[] SendCount = new int[32];
        public static string ErrTxt = "";
        public static int TestCount = 0;
        public static string TestText = "";
        /// <summary>
        /// The array is sized when the type is first used, so CONFIG.MOD_IP_PORT_COM must be filled
        /// before then.
        /// </summary>
        public static string[] SENDTXTs = new string[CONFIG.MOD_IP_PORT_COM.Length];
        /// <summary>
        /// A Modbus config for one of the named device families is rewritten to the generic "ANY"
        /// form, and that family's preset parameters are appended. Configs without "MODBUS" come
        /// back unchanged.
        /// </summary>
        public string TOANY(int pid)
        {
            string s = CONFIG.MOD_IP_PORT_COM[pid];
            if (s.IndexOf("MODBUS") > -1)
            {
                if (s.IndexOf("DELTA_AS") > -1)
                {
                    // PNA is renamed as well, so that the "ANY_MODBUS" checks in COM_Priority
                    // apply to this PLC.
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("DELTA_AS", "ANY");
                    s = s.Replace("DELTA_AS", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=False;XOFFSET=24576;YOFFSET=40960;MOFFSET=0;DOFFSET=0;XBNAME=X+0-10+.+0-15;YBNAME=Y+0-10+.+0-15;MBNAME=M+0-10;DBNAME=D+0-10+.+0-15";
                }
                if (s.IndexOf("DELTA_DVP") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("DELTA_DVP", "ANY");
                    s = s.Replace("DELTA_DVP", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=True;YOFFSET=1280;MOFFSET=2048;DOFFSET=4096;XBNAME=X+0-7+0-7;YBNAME=Y+0-7+0-7;MBNAME=M+0-10;DBNAME=D+0-10+.+0-15";
                }
                if (s.IndexOf("HAIWELL") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("HAIWELL", "ANY");
                    s = s.Replace("HAIWELL", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=True;YOFFSET=1536;MOFFSET=3072;DOFFSET=512; XBNAME=X+0-10;YBNAME=Y+0-10;MBNAME=M+0-10;DBNAME=D+0-10+.+0-15";
                }
                if (s.IndexOf("XINJE_XC") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("XINJE_XC", "ANY");
                    s = s.Replace("XINJE_XC", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=False;XOFFSET=16384;YOFFSET=18432;MOFFSET=0;XBNAME=X+0-7+0-7;YBNAME=Y+0-7+0-7;MBNAME=M+0-10;DBNAME=D+0-10+.+0-15";
                }
                if (s.IndexOf("XINJE_XD_XG_XL") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("XINJE_XD_XG_XL", "ANY");
                    s = s.Replace("XINJE_XD_XG_XL", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=False;XOFFSET=20480;YOFFSET=24576;MOFFSET=0;XBNAME=X+0-7+0-7;YBNAME=Y+0-7+0-7;MBNAME=M+0-10;DBNAME=D+0-10+.+0-15";
                }
                if (s.IndexOf("MITSUBISHI_FX") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("MITSUBISHI_FX", "ANY");
                    s = s.Replace("MITSUBISHI_FX", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=True;YOFFSET=0;MOFFSET=1000;DOFFSET=2000;XBNAME=X+0-7+0-7;YBNAME=Y+0-7+0-7;MBNAME=M+0-10;DBNAME=D+0-10+.+0-F";
                }
                if (s.IndexOf("INOVANCE_A") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("INOVANCE_A", "ANY");
                    s = s.Replace("INOVANCE_A", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=True;YOFFSET=0;MOFFSET=0;XBNAME=I+0-10+.+0-7;YBNAME=Q+0-10+.+0-7;MBNAME=M+0-10+.+0-7;DBNAME=D+0-10+.+0-7;";
                }
                if (s.IndexOf("INOVANCE_H") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("INOVANCE_H", "ANY");
                    s = s.Replace("INOVANCE_H", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=True;YOFFSET=64512;MOFFSET=0;DOFFSET=0;XBNAME=X+0-7+0-7;YBNAME=Y+0-7+0-7;MBNAME=M+0-10;DBNAME=D+0-10+.+0-F";
                }
                if (s.IndexOf("SCHNEIDER") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("SCHNEIDER", "ANY");
                    s = s.Replace("SCHNEIDER", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=True;YOFFSET=0;MOFFSET=0;XBNAME=I+0-10+.+0-7;YBNAME=Q+0-10+.+0-7;MBNAME=M+0-10+.+0-7;DBNAME=D+0-10+.+0-7;";
                }
                if (s.IndexOf("TWINCAT") > -1)
                {
                    GARSATEC.PControl.PNA[pid] = PControl.PNA[pid].Replace("TWINCAT", "ANY");
                    s = s.Replace("TWINCAT", "ANY") + ";DWLargeEnd=False;DBLargeEnd=False;ISDIRECTADDR=False;IS02MOD=True;YOFFSET=2048;MOFFSET=16384;XBNAME=I+0-10+.+0-15;YBNAME=Q+0-10+.+0-15;MBNAME=M+0-10+.+0-15;DBNAME=D+0-10+.+0-15;OUTTIME=100";
                }
            }
            return s;
        }
        /// <summary>
        /// Reads the station number from COMSN and the ";KEY=VALUE" presets that TOANY appends
        /// into the per-PLC tables. A name such as "X+0-7+0-7" is kept as "X" and "0-7+0-7"; an
        /// area without a name takes its letter and "0-10+.+0-F" (word, dot, hex bit).
        /// </summary>
        public void Translate(int pid, string TXT)
        {
            byte sn;
            if (byte.TryParse(COMSN, out sn)) SN[pid] = sn;
            XBNAME[pid, 0] = "X"; YBNAME[pid, 0] = "Y"; MBNAME[pid, 0] = "M"; DBNAME[pid, 0] = "D";
            XBNAME[pid, 1] = YBNAME[pid, 1] = MBNAME[pid, 1] = DBNAME[pid, 1] = "0-10+.+0-F";
            foreach (string F in TXT.Split(';'))
            {
                string[] KV = F.Split('=');
                if (KV.Length != 2) continue;
                string V = KV[1].Trim();
                bool B = V.ToUpper() == "TRUE";
                int N;
                int.TryParse(V, out N);
                switch (KV[0].Trim())
                {
                    case "DWLargeEnd": IS_DW_MAXEND[pid] = B; break;
                    case "DBLargeEnd": IS_DB_MAXEND[pid] = B; break;
                    case "ISDIRECTADDR": ISDIRECTADDR[pid] = B; break;
                    case "IS02MOD": IS02MOD[pid] = B; break;
                    case "XOFFSET": XOFFSET[pid].Add(new int[] { N }); break;
                    case "YOFFSET": YOFFSET[pid].Add(new int[] { N }); break;
                    case "MOFFSET": MOFFSET[pid].Add(new int[] { N }); break;
                    case "DOFFSET": DOFFSET[pid].Add(new int[] { N }); break;
                    case "XBNAME": XBNAME[pid, 0] = V.Split('+')[0]; XBNAME[pid, 1] = V.Substring(V.IndexOf('+') + 1); break;
                    case "YBNAME": YBNAME[pid, 0] = V.Split('+')[0]; YBNAME[pid, 1] = V.Substring(V.IndexOf('+') + 1); break;
                    case "MBNAME": MBNAME[pid, 0] = V.Split('+')[0]; MBNAME[pid, 1] = V.Substring(V.IndexOf('+') + 1); break;
                    case "DBNAME": DBNAME[pid, 0] = V.Split('+')[0]; DBNAME[pid, 1] = V.Substring(V.IndexOf('+') + 1); break;
                    case "OUTTIME": OUTTIM[pid] = N; break;
                }
            }
        }
        #region 串口参数
        /// <summary>
        /// The String MOD
        /// </summary>
        public String[] MOD = new string[256];
        /// <summary>
        /// The String COMNBR
        /// </summary>
        public string COMNBR = "";
        /// <summary>
        /// The String COMSN
        /// </summary>
        public String COMSN = "";
        /// <summary>
        /// The String IP
        /// </summary>
        public String IP = "192.168.10.10";
        /// <summary>
        /// The String[] ComType
        /// </summary>
        public String[] ComType = new String[4];
        #endregion
        #region 参数
        MCOM MCOMCTR;
        PANASONIC_COM PNC; 
        ALL_MODBUS MRTU;
        SIEMENS_S7_COM S7;
        OMRON_FINS_TCP_COM FINS;
        KEYENCE_HOSTLINK_COM KE;
        OMRON_HOSTLINK_COM OHL;
        MITSUBISHI_Q_MC_QNA_3E_COM MCQ;
        MITSUBISHI_FX_MC_QNA_3E_COM MCFX;
        /// <summary>
        /// The bool COM_SW
        /// </summary>
        bool COM_SW = false;
        /// <summary>
        /// The Int32 COM_OutTime
        /// </summary>
        int COM_OutTime = 0;
        bool ISRTUS = false;
        public bool PortIsOpen = false;
        public SerialPort serialPort;
        System.Timers.Timer Touttime = new System.Timers.Timer(100);
        object LockWriteData = new object();
        String strIn = "";
        object LockReadData = new object();
        int TCOUNT = 0,OCT=0,OUTTIME=0;
        String[] SENDTXT=null;
        int SendRCount = 0;
        /// <summary>
        /// This is the current queue head split on '_'. [0] is the write frame, [1] the kind, [2]
        /// the read frame, [3] the step and [4] the send mode.
        /// </summary>
        public String[] SList;
        String CList = "", RList = "";
        int CID = 0;//调试值
        #endregion
        public COM(int pid)
        {
            PlcNumber = pid;
            // The default is set before TOANY and Translate run.
            COM.OUTTIM[pid] = 100;
            string TXT = TOANY(pid);
            // The first three ';' fields fill ComType[0..2] once their prefixes are removed. For
            // types containing "COM", field 1 holds the port settings and field 2 holds COMSN; for
            // MITSUBISHI_FX_SERIAL field 1 holds the port settings.
            String[] TXTS = TXT.Split(';');
            ComType[3] = "1";
            for (int i = 0; i < TXTS.Length && i < 3; i++)
            {
                ComType[i] = TXTS[i].Replace("IP=", "").Replace("PORT=", "").Replace("COM=", "").Replace("SN=", "");
                if (i == 1 && (ComType[0].IndexOf("COM") > -1 || ComType[0] == "MITSUBISHI_FX_SERIAL"))
                {
                    COMNBR = ComType[i];
                }
                if (i == 2 && ComType[0].IndexOf("COM") > -1)
                {
                    COMSN = ComType[i];
                }
            }
            Translate(pid, TXT);
            // SENDTXT is set only when this PLC has a poll list. Otherwise IFRW queues nothing
            // when the queue is empty.
            if (COM.SENDTXTs[PlcNumber] != null)
            {
                SENDTXT = COM.SENDTXTs[PlcNumber].Split(';');
            }
            // A handler is built for every protocol, whatever the type. ComType[0] picks the one
            // used when sending and receiving.
            PNC = new PANASONIC_COM(pid, this);
            MRTU = new ALL_MODBUS(pid, this);
            S7 = new SIEMENS_S7_COM(pid, this);
            KE = new KEYENCE_HOSTLINK_COM(pid, this);
            FINS = new OMRON_FINS_TCP_COM(pid, this);
            OHL = new OMRON_HOSTLINK_COM(pid, this);
            MCQ = new MITSUBISHI_Q_MC_QNA_3E_COM(pid, this);
            MCFX = new MITSUBISHI_FX_MC_QNA_3E_COM(pid, this);
            // When the system is not running, the constructor returns before any port, timer or
            // thread is created.
            if (GARSATEC.PClass.SystemRun == false)
            {
                return;
            }
            if (!System.IO.Directory.Exists(Application.StartupPath + "/SYSERR"))
            {
                System.IO.Directory.CreateDirectory(Application.StartupPath + "/SYSERR");
            }
            if (new REG().IndexOfs(ComType[0], new string[] { "_TCP", "_S7" }) == false)
            {
                serialPort = new System.IO.Ports.SerialPort();
                // The defaults are COM1, 115200 baud, Parity.None, 8 data bits and 1 stop bit. Up
                // to five comma fields replace them in order. For example, "3,9600,2,8" means
                // COM3, 9600 baud, Parity.Even and 8 data bits.
                int[] CS = new int[] { 1, 115200, 0, 8, 1 };
                //处理口
                String[] COMS = COMNBR.Split(',');
                // With fewer than three fields no port is opened and PortIsOpen stays false.
                if (COMS.Length > 2)
                {
                    // Fewer than 2 users on this port means this driver opens it itself. Otherwise
                    // the port is shared through the MCOM controller. A non-numeric first field
                    // throws out of the constructor.
                    if (MCOM.SCOUNT[Convert.ToInt32(COMS[0])] < 2)
                    {
                        for (int i = 0; i < COMS.Length && i < 5; i++)
                        {
                            CS[i] = Convert.ToInt32(COMS[i]);
                        }
                        serialPort = SET(CS[0], CS[1], CS[2], CS[3], CS[4]);
                        if (serialPort != null)
                        {
                            PortIsOpen = true;
                        }
                        if (PortIsOpen == false)
                        {
                            PClass.ERR = "COM" + ComType[1] + "opening failed!";
                        }
                    }
                    else
                    {
                        ISRTUS = true;
                        // Any earlier reply is cleared so that runwhile does not parse it for this
                        // PLC.
                        MCOM.RDT[PlcNumber] = "";
                        int i = 0;
                        // Sharing needs at least five fields and a controller that is already
                        // open. Without them, PortIsOpen stays false.
                        if (COMS.Length > 4 &&  int.TryParse(COMS[0], out i) && PControl.mcom[i] != null && PControl.mcom[i].ISOPEN)
                        {
                            MCOMCTR = PControl.mcom[i];
                            PortIsOpen = true;
                        }
                    }
                }
            }
            // Types containing "_TCP" or "_S7" always count as open. The connection itself belongs
            // to the protocol objects.
            if (new REG().IndexOfs(ComType[0], new string[] { "_TCP", "_S7" }))
            {
                PortIsOpen = true;
            }
            // The 100 ms timer drives the OUTTIME alarm. runwhile drives sending and the serial
            // timeout.
            Touttime.Elapsed += new System.Timers.ElapsedEventHandler(touttime);
            Touttime.Enabled = true;
            Thread SthT = new Thread(runwhile);
            SthT.Start();
        }
        /// <summary>
        ///串口初始化
        /// </summary>
        /// <param name="ComNumber">串口号</param>
        /// <param name="Baud">波特率</param>
        /// <param name="ParityBit">是否开启奇偶校验</param>
        /// <param name="stopBit">停止位</param>
        /// <returns></returns>
        public SerialPort SET(int ComNumber, int Baud, int ParityBit, int dataBit, int stopBit)
        {
            SerialPort CPort = new SerialPort();
            try
            {
                if (CPort.IsOpen == true)
                {
                    CPort.Close();
                }
                //COM位
                CPort = new SerialPort("COM" + ComNumber, Baud, (Parity)ParityBit, dataBit, (StopBits)stopBit);
                //定义DataReceived事件，当串口收到数据后触发事件  
                CPort.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);
                CPort.Open();
            }
            catch (Exception)
            {
                return null;
            }
            return CPort;
        }
        /// <summary>
        /// 串口数据接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // This runs on a thread-pool thread. It reads only what is buffered right now,
                // which can be part of a frame, and ReadData puts the pieces together.
                int dataLength = serialPort.BytesToRead;
                byte[] readBuffer = new byte[dataLength];
                serialPort.Read(readBuffer, 0, dataLength);
                DataReceived(readBuffer);
            }
            catch (Exception)
            {
                new PClass().WErrTxt("OnDataReceived");
            }
        }
        private void DataReceived(byte[] readBuffer)
        {
            try
            {
                // Types are matched by exact name, except the Modbus ones. Exceptions thrown while
                // parsing are swallowed, so a bad chunk is dropped.
                if (ComType[0] == "PANASONIC_MEWTOCOL_COM")
                {
                    string RX = PNC.RXD(this, readBuffer);
                    ReadData(RX);
                }
                if (ComType[0].IndexOf("MODBUS") > -1)
                {
                    string RX = MRTU.RXD(this, readBuffer);
                    ReadData(RX);
                }
                if (ComType[0] == "KEYENCE_HOSTLINK_COM")
                {
                    string RX = KE.RXD(this, readBuffer);
                    ReadData(RX);
                }
                if (ComType[0] == "OMRON_HOSTLINK_COM")
                {
                    string RX = OHL.RXD(this, readBuffer);
                    ReadData(RX);
                }
                if (ComType[0] == "MITSUBISHI_Q_MC_QNA_3E_COM")
                {
                    string RX = MCQ.RXD(this, readBuffer);
                    ReadData(RX);
                }
                if (ComType[0] == "MITSUBISHI_FX_MC_QNA_3E_COM")
                {
                    string RX = MCFX.RXD(this, readBuffer);
                    ReadData(RX);
                }
                if (ComType[0] == "MITSUBISHI_FX_SERIAL")
                {
                    string RX = MCFX.RXD(this, readBuffer);
                    ReadData(RX);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="TxData">发送内容</param> 
        public void WriteData(int pid, byte[] TxData)
        {
            try
            {
                // This lock serialises sends from the runwhile thread and from the receive thread,
                // because COM_Priority calls back into WriteData.
                lock (LockWriteData)
                {
                    // COM_SW marks a request in flight. Over TCP, runwhile sends nothing new while
                    // it is true.
                    COM_SW = true;
                    byte[] TX = TxData;
                    if (ComType[0].IndexOf("_MODBUS") > -1)
                    {
                        // A serial port shared through MCOM is not written here. The frame is
                        // handed to the MCOM controller, and its reply comes back through
                        // MCOM.RDT, which runwhile reads.
                        if (ISRTUS == false || ComType[0].IndexOf("TCP") > -1)
                        {
                            TX = MRTU.TXD(this, TxData);
                        }
                        else
                        {
                            if (PortIsOpen == true)
                            {
                                String pids = PlcNumber.ToString();
                                // A value of "0" in field 4 appends the frame to the controller's
                                // WTXD list. Any other value puts it in this PLC's RTXD slot,
                                // replacing whatever was there.
                                if (SList.Length > 4 && SList[4] == "0")
                                {
                                    MCOMCTR.WTXD.Add(pids + ";" + Encoding.Default.GetString(TxData));
                                }
                                else
                                {
                                    MCOMCTR.RTXD[PlcNumber] = pids + ";" + Encoding.Default.GetString(TxData);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (ComType[0].IndexOf("PANASONIC") > -1)
                        {
                            TX = PNC.TXD(this, TxData);
                        }
                        if (ComType[0].IndexOf("_S7") > -1)
                        {
                            TX = S7.TXD(this, TxData);
                        }
                        if (ComType[0].IndexOf("OMRON_FINS") > -1)
                        {
                            TX = FINS.TXD(this, TxData);
                        }
                        if (ComType[0].IndexOf("OMRON_HOSTLINK_COM") > -1)
                        {
                            TX = OHL.TXD(this, TxData);
                        }
                        if (ComType[0].IndexOf("KEYENCE_HOSTLINK") > -1)
                        {
                            TX = KE.TXD(this, TxData);
                        }
                        if (ComType[0].IndexOf("MITSUBISHI_Q_MC_QNA_3E_TCP") > -1)
                        {
                            TX = MCQ.TXD(this, TxData);
                        }
                        if (ComType[0].IndexOf("MITSUBISHI_FX") > -1)
                        {
                            TX = MCFX.TXD(this, TxData);
                        }
                    }
                    //发送
                    if (TX != null)
                    {
                        string UPB = System.Text.Encoding.Default.GetString(TX);
                        // "Rnull" or "Wnull" means the protocol object had nothing to send for
                        // this item. COM_Priority drops the item and moves on.
                        if (UPB == "Rnull" || UPB == "Wnull")
                        {
                            COM_Priority(pid, UPB);
                        }
                        else if (UPB != "COM_SEND_OK")
                        {
                            ////数据读
                            if (ComType[0].IndexOf("PANASONIC_MEWTOCOL_TCP") > -1)
                            {
                                MtcpReadData(PNC.RXD(this, TX));
                            }
                            if (ComType[0].IndexOf("_MODBUS_TCP") > -1)
                            {
                                MtcpReadData(MRTU.RXD(this, TX));
                            }
                            if (ComType[0].IndexOf("_S7") > -1)
                            {
                                MtcpReadData(S7.RXD(this, TX));
                            }
                            if (ComType[0].IndexOf("OMRON_FINS_TCP") > -1)
                            {
                                MtcpReadData(FINS.RXD(this, TX));
                            }
                            if (ComType[0].IndexOf("KEYENCE_HOSTLINK_TCP") > -1)
                            {
                                MtcpReadData(KE.RXD(this, TX));
                            }
                            if (ComType[0].IndexOf("MITSUBISHI_Q_MC_QNA_3E_TCP") > -1)
                            {
                                MtcpReadData(MCQ.RXD(this, TX));
                            }
                            if (ComType[0].IndexOf("MITSUBISHI_FX_MC_QNA_3E_TCP") > -1 || ComType[0].IndexOf("MITSUBISHI_FX_MC_QNA_1E_TCP") > -1)
                            {
                                MtcpReadData(MCFX.RXD(this, TX));
                            }
                        }
                    }
                    else
                    {
                        // Over TCP, a null result clears COM_SW so that runwhile tries again on
                        // its next pass.
                        if (new REG().IndexOfs(ComType[0], new string[] { "_TCP", "_S7" }))
                        {
                            COM_SW = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("WriteData:" + ComType[0] + "-->" + TxData.Length.ToString() + "=>" + Encoding.Default.GetString(TxData) + ":" + ex.ToString());
            }
        }
        protected void MtcpReadData(String RText)
        {
            try
            {
                lock (LockReadData)
                {
                    int RL = RText.Length;
                    // TCP replies arrive complete, so nothing is collected. A reply in the wrong
                    // form is dropped without resetting the timeout counters.
                    if (RL >= 9 && RText.Substring(0, 4) == "%01$" && RText.Substring(RL - 1, 1) == "\r")
                    {
                        COM_OutTime = 0;
                        OUTTIME = 0;
                        报警窗口.Messages[PlcNumber] = "";
                        COM_Priority(PlcNumber, RText);
                    }
                }
            }
            catch (Exception ex)
            {
                new PClass().WErrTxt("ReadData():" + strIn + strIn.Length.ToString() + ex.ToString());
            }
        }
        /// <summary>
        /// 串口数据处理,数据到齐了再进行处理，以免错帧
        /// </summary>
        /// <param name="RTxt">接到的数据</param>
        protected void ReadData(String RTxt)
        {
            try
            {
                lock (LockReadData)
                {
                    // Serial data arrives in chunks, so the text is collected until a whole frame
                    // is present: at least 9 chars, starting "%01$" and ending "\r". Fragments
                    // that never complete stay here until the timeout path in runwhile calls
                    // COM_Priority(""), which clears strIn.
                    strIn = strIn + RTxt;
                    int RL = strIn.Length;
                    if (RL >= 9 && strIn.Substring(0, 4) == "%01$" && strIn.Substring(RL - 1, 1) == "\r")
                    {
                        // COM_Priority clears strIn for serial types. It runs before the timeout
                        // counters are reset.
                        COM_Priority(PlcNumber, strIn);
                        COM_OutTime = 0;
                        OUTTIME = 0;
                        报警窗口.Messages[PlcNumber] = "";
                    }
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("ReadData");
            }
        }
        /// <summary>
        /// 发送信息,后台循环发送
        /// </summary>
        public void runwhile()
        {
            while (true)
            {
                // This is the only way out of the loop. The thread is a foreground thread, so it
                // keeps the process alive until PClass.CTRL is disposed.
                if (PClass.CTRL.IsDisposed)
                {
                    return;
                }
                if (CONFIG.PLC_OFF[PlcNumber] == 0)
                {
                    Thread.Sleep(1);
                    // Over TCP, a request goes out only while none is in flight (COM_SW false).
                    if (new REG().IndexOfs(ComType[0], new string[] { "_TCP", "_S7" }) && COM_SW == false)
                    {
                        IFRW(PlcNumber); //必要条件
                    }
                    if (PortIsOpen == true)
                    {
                        if (ISRTUS == false)
                        {
                            // The timeout advances only every 10 loop passes. After 60 passes with
                            // no valid frame, the serial frame buffer is cleared and the head
                            // request is sent again.
                            if (COM_OutTime > 5)
                            {
                                COM_OutTime = 0;
                                //把所有的串口传输先来后到的值都清零
                                if (new REG().IndexOfs(ComType[0], new string[] { "_TCP", "_S7" }) == false)
                                {
                                    // Under the receive thread's lock, so that a reply being
                                    // handled there keeps strIn and SList.
                                    lock (LockReadData)
                                    {
                                        COM_Priority(PlcNumber, "");
                                    }
                                }
                            }
                            OCT++;
                            if (OCT > 9)
                            {
                                OCT = 0;
                                COM_OutTime++;//计时
                            }
                        }
                        else
                        {
                            try
                            {
                                // MCOM.RDT holds the reply as comma-separated decimal bytes. For
                                // example, "1,3,2,0,10" becomes the bytes {1, 3, 2, 0, 10}.
                                // "OUTTIME!" marks a timeout reported by the shared controller.
                                if (MCOM.RDT[PlcNumber].Length > 0)
                                {
                                    if (MCOM.RDT[PlcNumber] == "OUTTIME!")
                                    {
                                        报警窗口.Messages[PlcNumber] = "PLC" + PlcNumber + ",communication timeout！-" + (DCON.Count(PlcNumber) > 0 ? "" : "至少需要一个监视地址才可以保持通讯！不然你就添加一个心跳位来保持！");
                                        COM_Priority(PlcNumber, "");
                                    }
                                    else
                                    {
                                        String[] RAR = MCOM.RDT[PlcNumber].Split(',');
                                        byte[] RT = new byte[RAR.Length];
                                        for (int i = 0; i < RAR.Length; i++)
                                        {
                                            RT[i] = Convert.ToByte(RAR[i]);
                                        }
                                        String RT16 = MRTU.RXD(this, RT);
                                        ReadData(RT16);
                                    }
                                    // The slot is cleared so that each reply is handled only once.
                                    MCOM.RDT[PlcNumber] = "";
                                }
                                // While this PLC's RTXD slot is empty, the next request is queued.
                                if (MCOMCTR.RTXD[PlcNumber].Length == 0)
                                {
                                    COM_Priority(PlcNumber, "");
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                else
                {
                    Thread.Sleep(5);
                }
            }
        }
        public void touttime(object source, System.Timers.ElapsedEventArgs e)
        {
            if (ISRTUS == false)
            {
                // The timer fires every 100 ms and a valid frame resets OUTTIME. With no frame,
                // the alarm comes on the 12th tick, about 1.2 s. The longer hint is added only
                // when DCON has nothing queued for this PLC. Shared ports report timeouts through
                // MCOM.RDT instead.
                if (OUTTIME > 10 && CONFIG.PLC_OFF[PlcNumber] == 0)
                {
                    报警窗口.Messages[PlcNumber] = "PLC" + PlcNumber + ",communication timeout！" + (DCON.Count(PlcNumber) > 0 ? "" : "至少需要一个监视地址才可以保持通讯！不然你就添加一个心跳位来保持！");
                    OUTTIME = 0;
                    return;
                }
                OUTTIME++;
            }
        }
        /// <summary>
        /// 串行数据传输算法
        /// </summary>
        /// <param name="RTxt"></param>
        public void COM_Priority(int pid, String RTxt)
        {
            try
            {
                CID = CID + 1;
                if (new REG().IndexOfs(ComType[0], new string[] { "_TCP", "_S7" }) == false)
                {
                    // Every call starts the serial frame buffer over. A fragment left over from a
                    // failed frame cannot join onto the next reply. TCP replies never go through
                    // strIn.
                    strIn = "";
                }
                uint val = 0;
                int RL = RTxt.Length;
                // The protocol object reported nothing to send for the head item, so the item is
                // dropped and the next one is queued.
                if (RTxt == "Rnull" || RTxt == "Wnull")
                {
                    if (DCON.Count(pid) > 0)
                    {
                        DCON.RemoveAt(pid);
                    }
                    RecvEvent(pid);
                }
                // An empty text means there is no reply to use, only "move on". The queue head is
                // not removed, so a request that timed out is sent again: over serial this happens
                // at once, over TCP on the next runwhile pass.
                if (RTxt == "")
                {
                    RecvEvent(pid);
                }
                else
                {
                    if (RTxt.Length >= 10 && RTxt.Substring(0, 5) == "%01$R")
                    {
                        //后面每个读写指令分析方式不同，要不然一切介绍了
                        String RT = SList[1];
                        // A "DP" kind is a bit write done as read, modify, write. The whole word
                        // is read, one bit is changed, and the word is written back. Character 3
                        // of the kind is the bit number in hex (0–F). Character 5 is the
                        // operation: X toggles the bit, 1 sets it and 0 clears it.
                        if (RT.Substring(0, 2) == "DP")
                        {
                            String Bit = RT.Substring(5, 1);
                            // By default the data bytes arrive low byte first, so chars 8–9 become
                            // the high byte. For example, reply data "3412" gives val 0x1234.
                            val = Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16);
                            uint MASK = 1;
                            if (GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                            {
                                // If the third comma field of the write frame (the address) is
                                // even, the bit sits in the high byte, so 8 is added. For example,
                                // bit 3 at an even address gives mask 1 << 11 = 0x0800. At an odd
                                // address the same bit gives 0x0008.
                                if (Convert.ToInt32(SList[0].Split(',')[2]) % 2 == 0)
                                {
                                    MASK <<= Convert.ToInt32(RT.Substring(3, 1), 16) + 8;
                                }
                                else
                                {
                                    MASK <<= Convert.ToInt32(RT.Substring(3, 1), 16);
                                }
                                if (GARSATEC.PControl.PNA[pid].IndexOf("MODBUS") > -1)
                                {
                                    // For this tag pair the word is taken in the order it was
                                    // sent, with no byte swap.
                                    val = Convert.ToUInt32(RTxt.Substring(6, 2) + RTxt.Substring(8, 2), 16);
                                }
                            }
                            else if (GARSATEC.PControl.PNA[pid].IndexOf("PANASONIC_MODBUS") > -1 || GARSATEC.PControl.PNA[pid].IndexOf("KEYENCE") > -1 || GARSATEC.PControl.PNA[pid].IndexOf("OMRON") > -1 || GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                            {
                                val = Convert.ToUInt32(RTxt.Substring(6, 4), 16);
                                MASK <<= Convert.ToInt32(RT.Substring(3, 1), 16);
                            }
                            else
                            {
                                MASK <<= Convert.ToInt32(RT.Substring(3, 1), 16);
                            }
                            if (Bit == "X")
                            {
                                val ^= MASK;
                            }
                            if (Bit == "1")
                            {
                                val |= MASK;
                            }
                            if (Bit == "0")
                            {
                                val &= ~MASK;
                            }
                            StringBuilder WT = new StringBuilder(SList[0]);
                            // The new word goes into the "????" placeholder as four hex digits,
                            // low byte first. For example, val 0x1234 becomes "3412". The tags
                            // tested below keep the order as written, giving "1234".
                            String VHEX = val.ToString("x").PadLeft(4, '0');
                            //SIMENS的MODBUS需要高低对调
                            VHEX = VHEX.Substring(2, 2) + VHEX.Substring(0, 2);
                            if (GARSATEC.PControl.PNA[pid].IndexOf("PANASONIC_MODBUS") > -1 || GARSATEC.PControl.PNA[pid].IndexOf("KEYENCE") > -1 || GARSATEC.PControl.PNA[pid].IndexOf("OMRON") > -1 || GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                            {
                                VHEX = val.ToString("x").PadLeft(4, '0');
                            }
                            VHEX = VHEX.ToUpper();
                            WT.Replace("????", VHEX, 0, WT.Length);
                            WriteData(pid, Encoding.Default.GetBytes(WT.ToString()));
                        }
                        else
                        {
                            //读取回应的事件
                            switch (RT)
                            {
                                // "BF" reads a single bit and then writes its opposite into the
                                // "?" placeholders of the write frame. A set bit writes "0" and a
                                // clear bit writes "1", so the bit is toggled.
                                case "BF":
                                    //读取单点写PLC状态反馈。正常时返回：%01$WC**\r;错误时返回：%01$WCEE*\r
                                    String Text = "";
                                    if (RTxt.Length >= 10)
                                    {
                                        if ((new REG().IndexOfs(PControl.PNA[pid], new string[] { "_S7", "PANASONIC", "OMRON" })))
                                        {
                                            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "_S7", "PANASONIC" }))
                                            {
                                                String[] WFIELDS = SList[0].Split(',');
                                                //位读取用DEC，因为5和F是16进制的，十进制正好是5对应的14和F对应的15，所以要用16进制读取数据，再转十进制对比
                                                Int32 BITNO = Convert.ToInt32(WFIELDS[2].Substring(WFIELDS[2].Length - 1, 1), 16);
                                                // A reply longer than 11 chars carries a full word
                                                // (4 hex digits). A shorter one carries only one
                                                // byte (chars 6–7).
                                                if (RL > 11)
                                                {
                                                    if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "_S7", "PANASONIC" }))
                                                    {
                                                        if ((Convert.ToUInt32(RTxt.Substring(6, 2) + RTxt.Substring(8, 2), 16) & 1 << BITNO) != 0)
                                                        {
                                                            Text = "0";
                                                        }
                                                        else
                                                        {
                                                            Text = "1";
                                                        }
                                                        if (GARSATEC.PControl.PNA[pid].IndexOf("PANASONIC_MEWTOCOL") > -1)
                                                        {
                                                            // For M and Y addresses on this tag, the word is
                                                            // byte-swapped before the bit is tested.
                                                            if (new REG().IndexOfs(WFIELDS[1], new string[] { "M", "Y" }))
                                                            {
                                                                if ((Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16) & 1 << BITNO) != 0)
                                                                {
                                                                    Text = "0";
                                                                }
                                                                else
                                                                {
                                                                    Text = "1";
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if ((Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16) & 1 << BITNO) != 0)
                                                        {
                                                            Text = "0";
                                                        }
                                                        else
                                                        {
                                                            Text = "1";
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if ((Convert.ToUInt32(RTxt.Substring(6, 2), 16) & 1 << BITNO) != 0)
                                                    {
                                                        Text = "0";
                                                    }
                                                    else
                                                    {
                                                        Text = "1";
                                                    }
                                                }
                                            }
                                            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "OMRON" }))
                                            {
                                                String[] WFIELDS = SList[0].Split(',');
                                                //位读取用DEC，因为5和F是16进制的，十进制正好是5对应的14和F对应的15，所以要用16进制读取数据，再转十进制对比
                                                Int32 BITNO = Convert.ToInt32(WFIELDS[2].Substring(WFIELDS[2].Length - 1, 1), 16);
                                                if (RL > 11)
                                                {
                                                    if ((Convert.ToUInt32(RTxt.Substring(6, 4), 16) & 1 << BITNO) != 0)
                                                    {
                                                        Text = "0";
                                                    }
                                                    else
                                                    {
                                                        Text = "1";
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "FX_SERIAL" }))
                                            {
                                                String[] WFIELDS = SList[0].Split(',');
                                                int off = 0;
                                                if (new REG().IndexOfs(WFIELDS[1], new string[] { "Y" }))
                                                {
                                                    // For Y addresses the last digit is octal, so it
                                                    // gives bit 0–7. For example, "17" gives bit 7. For
                                                    // M addresses the bit is the address mod 8. For
                                                    // example, 13 gives bit 5.
                                                    off= Convert.ToInt32(WFIELDS[2].Substring(WFIELDS[2].Length - 1, 1), 8);
                                                }
                                                if (new REG().IndexOfs(WFIELDS[1], new string[] { "M" }))
                                                {
                                                    off = Convert.ToInt32(WFIELDS[2]) % 8;
                                                }
                                                if ((Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16) & 1 << off) != 0)
                                                {
                                                    Text = "0";
                                                }
                                                else
                                                {
                                                    Text = "1";
                                                }
                                            }
                                            else if (RL > 10)
                                            {
                                                uint d = Convert.ToUInt32(RTxt.Substring(6, 4), 16);
                                                // These tags test bit 0 of the word. The others test
                                                // bit 8 (mask 256). For example, data "0100" gives d
                                                // = 256.
                                                int MASK = (new REG().IndexOfs(PControl.PNA[pid], new string[] { "SIEMENS", "KEYENCE" }) ? 1 : 256);
                                                if ((d & MASK) != 0)
                                                {
                                                    Text = "0";
                                                }
                                                else {
                                                    Text = "1";
                                                }
                                            }
                                            else
                                            {
                                                // Here the state is a single decimal character at
                                                // index 6.
                                                if (Convert.ToUInt32(RTxt.Substring(6, 1)) != 0)
                                                {
                                                    Text = "0";
                                                }
                                                else
                                                {
                                                    Text = "1";
                                                }
                                            }
                                        }
                                    }
                                    StringBuilder WT = new StringBuilder(SList[0]);
                                    WT.Replace("?", Text, 0, WT.Length);
                                    WriteData(pid, Encoding.Default.GetBytes(WT.ToString()));
                                    break;
                                //读取指定个数word元件的值	读取批量正常时返回：%01$RDXXXX\r;错误时返回：%01$RDEE**\r
                                case "D+":
                                    // The reply must be exactly 13 chars: 6 header chars, 4 hex
                                    // data digits and 3 trailing chars ending in "\r". Any other
                                    // length is ignored. The head stays queued and is retried
                                    // after the timeout in runwhile.
                                    if (RL != 13)//直接验证长度，如果不对就舍弃了，这时候就要凭借着差错控制方法来了。面板就需要添加一个等待时间,否则船只会越来越严重
                                    {
                                        break;
                                    }
                                    //地址累加值，数据再处理里面决定的
                                    if (SList[3] != "")
                                    {
                                        // SList[3] is the step, in decimal. If it is empty, val
                                        // stays 0 and the current value is written back unchanged.
                                        val = Convert.ToUInt32(SList[3]);
                                    }
                                    StringBuilder WD = new StringBuilder(SList[0]);
                                    //专门为ANY_MODBUS设计
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1 && new REG().IndexOfs(SList[0], new string[] { "M", "Y" }) && IS_DB_MAXEND[pid] == true)
                                    {
                                        MRTUD(pid, WD, RTxt.Substring(6, 4), val, true);
                                        break;
                                    }
                                    // The default reads the word in the order it was sent, high
                                    // byte first. The tags checked below read it low byte first
                                    // instead. For example, data "000A" with a step of 5 gives
                                    // 0x000F, which is written as "000F", or as "0F00" for the
                                    // swapped tags.
                                    uint N1 = Convert.ToUInt32(RTxt.Substring(6, 4), 16);
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS_MODBUS") > -1 && (SList[0].IndexOf(",V,") == -1)))
                                    {
                                        N1 = Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16);
                                    }
                                    if (new REG().IndexOfs(GARSATEC.PControl.PNA[pid], new string[] { "PANASONIC_MEWTOCOL", "MITSUBISHI_Q", "MITSUBISHI_FX" }))
                                    {
                                        N1 = (Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16));
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                                    {
                                        if (new REG().IndexOfs(SList[0], new string[] { "M", "Y" }))
                                        {
                                            N1 = (Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16));
                                        }
                                    }
                                    N1 = (N1 + val) & 0xFFFF;
                                    String B1 = N1.ToString("x").PadLeft(4, '0');
                                    if (new REG().IndexOfs(GARSATEC.PControl.PNA[pid], new string[] { "PANASONIC_MEWTOCOL", "MITSUBISHI_Q", "MITSUBISHI_FX" }))
                                    {
                                        B1 = B1.Substring(2, 2) + B1.Substring(0, 2);
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS_MODBUS") > -1)
                                    {
                                        B1 = B1.Substring(2, 2) + B1.Substring(0, 2);
                                    }
                                    B1 = B1.ToUpper();
                                    WD.Replace("????", B1, 0, WD.Length);
                                    WriteData(pid, Encoding.Default.GetBytes(WD.ToString()));
                                    break;
                                case "D-":
                                    if (RL != 13)//直接验证长度，如果不对就舍弃了，这时候就要凭借着差错控制方法来了。面板就需要添加一个等待时间,否则船只会越来越严重
                                    {
                                        break;
                                    }
                                    //地址累加值，数据再处理里面决定的
                                    if (SList[3] != "")
                                    {
                                        val = Convert.ToUInt32(SList[3]);
                                    }
                                    StringBuilder WD2 = new StringBuilder(SList[0]);
                                    //专门为ANY_MODBUS设计
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1 && new REG().IndexOfs(SList[0], new string[] { "M", "Y" }) && IS_DB_MAXEND[pid] == true)
                                    {
                                        MRTUD(pid, WD2, RTxt.Substring(6, 4), val, false);
                                        break;
                                    }
                                    uint N2 = Convert.ToUInt32(RTxt.Substring(6, 4), 16);
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS_MODBUS") > -1 && (SList[0].IndexOf(",V,") == -1)))
                                    {
                                        N2 = Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16);
                                    }
                                    if (new REG().IndexOfs(GARSATEC.PControl.PNA[pid], new string[] { "PANASONIC_MEWTOCOL", "MITSUBISHI_Q", "MITSUBISHI_FX" }))
                                    {
                                        N2 = (Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16));
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                                    {
                                        if (new REG().IndexOfs(SList[0], new string[] { "M", "Y" }))
                                        {
                                            N2 = (Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16));
                                        }
                                    }
                                    N2 = (N2 - val) & 0xFFFF;
                                    String B2 = N2.ToString("x").PadLeft(4, '0');
                                    if (new REG().IndexOfs(GARSATEC.PControl.PNA[pid], new string[] { "PANASONIC_MEWTOCOL", "MITSUBISHI_Q", "MITSUBISHI_FX" }))
                                    {
                                        B2 = B2.Substring(2, 2) + B2.Substring(0, 2);
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS_MODBUS") > -1)
                                    {
                                        B2 = B2.Substring(2, 2) + B2.Substring(0, 2);
                                    }
                                    B2 = B2.ToUpper();
                                    WD2.Replace("????", B2, 0, WD2.Length);
                                    WriteData(pid, Encoding.Default.GetBytes(WD2.ToString()));
                                    break;
                                case "DD+":
                                    // A double-word reply is 17 chars: 6 header chars, 8 hex data
                                    // digits and 3 trailing chars.
                                    if (RL != 17)//直接验证长度，如果不对就舍弃了，这时候就要凭借着差错控制方法来了。面板就需要添加一个等待时间,否则船只会越来越严重
                                    {
                                        break;
                                    }
                                    //地址累加值，数据再处理里面决定的
                                    if (SList[3] != "")
                                    {
                                        val = Convert.ToUInt32(SList[3]);
                                    }
                                    StringBuilder WD3 = new StringBuilder(SList[0]);
                                    //专门为ANY_MODBUS设计
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1 && new REG().IndexOfs(SList[0], new string[] { "M", "Y" }) && IS_DB_MAXEND[pid] == true)
                                    {
                                        // The reply text is handed over as second word followed by
                                        // first word. MRTUDD swaps the words back when
                                        // IS_DW_MAXEND is set.
                                        MRTUDD(pid, WD3, RTxt.Substring(10, 4) + RTxt.Substring(6, 4), val, true);
                                        break;
                                    }
                                    // The default treats the second word as the high word. For
                                    // example, data "56781234" gives 0x12345678.
                                    uint N3 = Convert.ToUInt32(RTxt.Substring(10, 4) + RTxt.Substring(6, 4), 16);
                                    if (new REG().IndexOfs(GARSATEC.PControl.PNA[pid], new string[] { "PANASONIC_MEWTOCOL", "MITSUBISHI_Q", "MITSUBISHI_FX" }))
                                    {
                                        // These tags send all four bytes low byte first. For
                                        // example, data "78563412" gives 0x12345678.
                                        N3 = Convert.ToUInt32(RTxt.Substring(12, 2) + RTxt.Substring(10, 2) + RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16);
                                    }
                                    //先读取两个字，然后倒过来相加
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                                    {
                                        if (new REG().IndexOfs(SList[0], new string[] { "M", "Y" }))
                                        {
                                            N3 = (Convert.ToUInt32(RTxt.Substring(12, 2) + RTxt.Substring(10, 2) + RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16));
                                        }
                                        else if (IS_DW_MAXEND[pid] == true)
                                        {
                                            // When IS_DW_MAXEND is set, the first word is the high
                                            // word. For example, data "12345678" gives 0x12345678.
                                            N3 = (Convert.ToUInt32(RTxt.Substring(6, 4) + RTxt.Substring(10, 4), 16));
                                        }
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("KEYENCE") > -1))
                                    {
                                        N3 = Convert.ToUInt32(RTxt.Substring(10, 4) + RTxt.Substring(6, 4), 16);
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("OMRON") > -1))
                                    {
                                        N3 = Convert.ToUInt32(RTxt.Substring(10, 4) + RTxt.Substring(6, 4), 16);
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                                    {
                                        if (GARSATEC.PControl.PNA[pid].IndexOf("_S7") == -1 && (SList[0].IndexOf(",V,") == -1))
                                        {
                                            // Each word's bytes are swapped and the first word is
                                            // high. For example, data "3412 7856" gives
                                            // 0x12345678. The "_S7" tag and ",V," addresses take
                                            // the bytes as sent.
                                            N3 = (Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2) + RTxt.Substring(12, 2) + RTxt.Substring(10, 2), 16));
                                        }
                                        else
                                        {
                                            N3 = (Convert.ToUInt32(RTxt.Substring(6, 2) + RTxt.Substring(8, 2) + RTxt.Substring(10, 2) + RTxt.Substring(12, 2), 16));
                                        }
                                    }
                                    N3 += val;
                                    // The result fills the eight-character "????????" placeholder.
                                    // Each tag branch below must undo the same byte and word order
                                    // it used when reading, or the written value changes more than
                                    // the step.
                                    String B3 = N3.ToString("x").PadLeft(8, '0');
                                    if (new REG().IndexOfs(GARSATEC.PControl.PNA[pid], new string[] { "PANASONIC_MEWTOCOL", "MITSUBISHI_Q", "MITSUBISHI_FX" }))
                                    {
                                        B3 = B3.Substring(6, 2) + B3.Substring(4, 2) + B3.Substring(2, 2) + B3.Substring(0, 2);
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("PANASONIC_MODBUS") > -1))
                                    {
                                        if (new REG().IndexOfs(SList[0], new string[] { "M", "Y" }))
                                        {
                                            B3 = B3.Substring(4, 4) + B3.Substring(0, 4);
                                        }
                                        else
                                        {
                                            B3 = B3.Substring(4, 2) + B3.Substring(6, 2) + B3.Substring(0, 2) + B3.Substring(2, 2);
                                        }
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                                    {
                                        if (new REG().IndexOfs(SList[0], new string[] { "M", "Y" }))
                                        {
                                            B3 = B3.Substring(4, 4) + B3.Substring(0, 4);
                                        }
                                        else if (IS_DW_MAXEND[pid] != true)
                                        {
                                            B3 = B3.Substring(4, 4) + B3.Substring(0, 4);
                                        }
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("KEYENCE") > -1))
                                    {
                                        B3 = B3.Substring(4, 4) + B3.Substring(0, 4);
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("OMRON") > -1))
                                    {
                                        B3 = B3.Substring(4, 4) + B3.Substring(0, 4);
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                                    {
                                        if (GARSATEC.PControl.PNA[pid].IndexOf("_S7") == -1)
                                        {
                                            B3 = B3.Substring(2, 2) + B3.Substring(0, 2) + B3.Substring(6, 2) + B3.Substring(4, 2);
                                        }
                                        else
                                        {
                                            B3 = B3.Substring(0, 2) + B3.Substring(2, 2) + B3.Substring(4, 2) + B3.Substring(6, 2);
                                        }
                                    }
                                    B3 = B3.ToUpper();
                                    WD3.Replace("????????", B3, 0, WD3.Length);
                                    WriteData(pid, Encoding.Default.GetBytes(WD3.ToString()));
                                    break;
                                case "DD-":
                                    if (RL != 17)//直接验证长度，如果不对就舍弃了，这时候就要凭借着差错控制方法来了。面板就需要添加一个等待时间,否则船只会越来越严重
                                    {
                                        break;
                                    }
                                    //地址累加值，数据再处理里面决定的
                                    if (SList[3] != "")
                                    {
                                        val = Convert.ToUInt32(SList[3]);
                                    }
                                    StringBuilder WD4 = new StringBuilder(SList[0]);
                                    // This is the same decode and encode as "DD+", except that the
                                    // step is subtracted. There is no separate path for M and Y
                                    // addresses here.
                                    uint N4 = Convert.ToUInt32(RTxt.Substring(10, 4) + RTxt.Substring(6, 4), 16);
                                    if (new REG().IndexOfs(GARSATEC.PControl.PNA[pid], new string[] { "PANASONIC_MEWTOCOL", "MITSUBISHI_Q", "MITSUBISHI_FX" }))
                                    {
                                        N4 = Convert.ToUInt32(RTxt.Substring(12, 2) + RTxt.Substring(10, 2) + RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16);
                                    }
                                    //先读取两个字，然后倒过来相加
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                                    {
                                        if (new REG().IndexOfs(SList[0], new string[] { "M", "Y" }))
                                        {
                                            N4 = (Convert.ToUInt32(RTxt.Substring(12, 2) + RTxt.Substring(10, 2) + RTxt.Substring(8, 2) + RTxt.Substring(6, 2), 16));
                                        }
                                        else if (IS_DW_MAXEND[pid] == true)
                                        {
                                            N4 = (Convert.ToUInt32(RTxt.Substring(6, 4) + RTxt.Substring(10, 4), 16));
                                        }
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("KEYENCE") > -1))
                                    {
                                        N4 = Convert.ToUInt32(RTxt.Substring(10, 4) + RTxt.Substring(6, 4), 16);
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("OMRON") > -1))
                                    {
                                        N4 = Convert.ToUInt32(RTxt.Substring(10, 4) + RTxt.Substring(6, 4), 16);
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                                    {
                                        if (GARSATEC.PControl.PNA[pid].IndexOf("_S7") == -1 && (SList[0].IndexOf(",V,") == -1))
                                        {
                                            N4 = (Convert.ToUInt32(RTxt.Substring(8, 2) + RTxt.Substring(6, 2) + RTxt.Substring(12, 2) + RTxt.Substring(10, 2), 16));
                                        }
                                        else
                                        {
                                            N4 = (Convert.ToUInt32(RTxt.Substring(6, 2) + RTxt.Substring(8, 2) + RTxt.Substring(10, 2) + RTxt.Substring(12, 2), 16));
                                        }
                                    }
                                    N4 -= val;
                                    String B4 = N4.ToString("x").PadLeft(8, '0');
                                    if (new REG().IndexOfs(GARSATEC.PControl.PNA[pid], new string[] { "PANASONIC_MEWTOCOL", "MITSUBISHI_Q", "MITSUBISHI_FX" }))
                                    {
                                        B4 = B4.Substring(6, 2) + B4.Substring(4, 2) + B4.Substring(2, 2) + B4.Substring(0, 2);
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("PANASONIC_MODBUS") > -1))
                                    {
                                        if (new REG().IndexOfs(SList[0], new string[] { "M", "Y" }))
                                        {
                                            B4 = B4.Substring(4, 4) + B4.Substring(0, 4);
                                        }
                                        else
                                        {
                                            B4 = B4.Substring(4, 2) + B4.Substring(6, 2) + B4.Substring(0, 2) + B4.Substring(2, 2);
                                        }
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                                    {
                                        if (new REG().IndexOfs(SList[0], new string[] { "M", "Y" }))
                                        {
                                            B4 = B4.Substring(4, 4) + B4.Substring(0, 4);
                                        }
                                        else if (IS_DW_MAXEND[pid] != true)
                                        {
                                            B4 = B4.Substring(4, 4) + B4.Substring(0, 4);
                                        }
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("KEYENCE") > -1))
                                    {
                                        B4 = B4.Substring(4, 4) + B4.Substring(0, 4);
                                    }
                                    if ((GARSATEC.PControl.PNA[pid].IndexOf("OMRON") > -1))
                                    {
                                        B4 = B4.Substring(4, 4) + B4.Substring(0, 4);
                                    }
                                    if (GARSATEC.PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                                    {
                                        if (GARSATEC.PControl.PNA[pid].IndexOf("_S7") == -1)
                                        {
                                            B4 = B4.Substring(2, 2) + B4.Substring(0, 2) + B4.Substring(6, 2) + B4.Substring(4, 2);
                                        }
                                        else
                                        {
                                            B4 = B4.Substring(0, 2) + B4.Substring(2, 2) + B4.Substring(4, 2) + B4.Substring(6, 2);
                                        }
                                    }
                                    B4 = B4.ToUpper();
                                    WD4.Replace("????????", B4, 0, WD4.Length);
                                    WriteData(pid, Encoding.Default.GetBytes(WD4.ToString()));
                                    break;
                                // This is a poll reply. The head is popped, REG.RXD_Hand gets the
                                // reply together with the kind and the request, and then the next
                                // request goes out.
                                case "RBit":
                                    //读取单点读PLC状态反馈。正常时返回：%01$RCXXXX\r;错误时返回：%01$RCEE**\r
                                    CList = SList[1];
                                    RList = SList[2];
                                    DCON.RemoveAt(pid);
                                    REG.RXD_Hand(pid, RTxt, CList, RList);
                                    RecvEvent(pid);
                                    break;
                                case "RDTs":
                                    //读取PLC状态反馈。正常时返回：%01$RDSS\r;错误时返回：%01$RDEE**\r
                                    CList = SList[1];
                                    RList = SList[2];
                                    DCON.RemoveAt(pid);
                                    REG.RXD_Hand(pid, RTxt, CList, RList);
                                    RecvEvent(pid);
                                    break;
                            }
                        }
                    }
                    // A 9-char reply is an acknowledgement with no data. A write ack ("%01$W…") or
                    // an empty read ack pops the queue head and moves on.
                    if (RTxt.Length == 9)
                    {
                        if (RTxt.Substring(0, 5) == "%01$W")
                        {
                            DCON.RemoveAt(pid);
                            RecvEvent(pid);
                        }
                        if (RTxt.Substring(0, 9) == "%01$RD**\r")
                        {
                            DCON.RemoveAt(pid);
                            RecvEvent(pid);
                        }
                    }
                }
            }
            catch (Exception)
            {
                new PClass().WErrTxt("COM_Priority");
            }
        }
        //MRTU专属数值加减
        protected void MRTUD(int pid, StringBuilder WDT, String RTXT, uint V, bool ISADD)
        {
            // RTXT is read high byte first and written back low byte first. For example, "000A"
            // plus 5 gives 0x000F, which is written as "0F00".
            uint N1 = Convert.ToUInt32(RTXT, 16);
            if (ISADD == true)
            {
                N1 += V;
            }
            else
            {
                N1 -= V;
            }
            String B1 = (N1 & 0xFFFF).ToString("x").PadLeft(4, '0');
            B1 = (B1.Substring(2, 2) + B1.Substring(0, 2)).ToUpper();
            WDT.Replace("????", B1, 0, WDT.Length);
            WriteData(pid, Encoding.Default.GetBytes(WDT.ToString()));
        }
        protected void MRTUDD(int pid, StringBuilder WDT, String RTXT, uint V, bool ISADD)
        {
            uint N1 = Convert.ToUInt32(RTXT, 16);
            if (IS_DW_MAXEND[pid] == true)
            {
                // The caller passes second word then first word. When IS_DW_MAXEND is set, they
                // are swapped back so that the first word is high.
                N1 = Convert.ToUInt32(RTXT.Substring(4, 4) + RTXT.Substring(0, 4), 16);
            }
            if (ISADD == true)
            {
                N1 += V;
            }
            else
            {
                N1 -= V;
            }
            String B1 = N1.ToString("x").PadLeft(8, '0');
            if (IS_DW_MAXEND[pid] == true)
            {
                B1 = B1.Substring(2, 2) + B1.Substring(0, 2) + B1.Substring(6, 2) + B1.Substring(4, 2);
            }
            else
            {
                // Otherwise all four bytes go out low byte first. For example, 0x12345678 is
                // written as "78563412".
                B1 = B1.Substring(6, 2) + B1.Substring(4, 2) + B1.Substring(2, 2) + B1.Substring(0, 2);
            }
            B1 = B1.ToUpper();
            WDT.Replace("????????", B1, 0, WDT.Length);
            WriteData(pid, Encoding.Default.GetBytes(WDT.ToString()));
        }
        /// <summary>
        /// 接受事件
        /// </summary>
        protected void RecvEvent(int pid)
        {
            // Over TCP, clearing COM_SW lets runwhile send the next item. Over serial, the next
            // item is sent right away on the thread that handled the reply.
            if (new REG().IndexOfs(ComType[0], new string[] { "_TCP", "_S7" }))
            {
                COM_SW = false;
            }
            else
            {
                IFRW(pid);
            }
        }
        /// <summary>
        /// 读取下一个值
        /// </summary>
        protected void IFRW(int pid)
        {
            try
            {
                if (DCON.Count(pid) == 0)
                {
                    UPADDR(pid);
                    if (SENDTXT != null)
                    {
                        if (SendRCount >= SENDTXT.Length)
                        {
                            SendRCount = 0;
                        }
                        // When the queue is empty, one item from the poll list is queued, round
                        // robin. With three entries, SendRCount runs 0, 1, 2, 0, and so on. If the
                        // list gets shorter, the index is reset before use.
                        DCON.SLADD6(pid, "", "RDTs", SENDTXT[SendRCount], "", "1");
                        SendRCount++;
                    }
                }
                if (DCON.Count(pid) > 0)
                {
                    // The head is read but not removed. It leaves the queue only when COM_Priority
                    // handles its reply, so after a timeout the same request is sent again.
                    string S = DCON.Read(pid);
                    SList = S.Split('_');
                    if (SList[1] != "")
                    {
                        // These kinds send the ready-made write frame in SList[0]. Every other
                        // kind sends the read frame in SList[2], and the reply to that read drives
                        // the follow-up write in COM_Priority.
                        if (SList[1] == "PT" || SList[1] == "WBit" || SList[1] == "WDTs")
                        {
                            WriteData(pid, Encoding.Default.GetBytes(SList[0]));
                        }
                        else
                        {
                            WriteData(pid, Encoding.Default.GetBytes(SList[2]));
                        }
                    }
                }
            }
            catch (Exception)
            {

                new PClass().WErrTxt("IFRW()");
            }
        }
        //更新所有的主站地址参数
        protected void UPADDR(int pid)
        {
            //需要再没有控件面板支持的情况下实现参数地址变量
            if (REG.AFH[pid] == true)
            {
                REG.AFH[pid] = false;
                new REG().GMA(pid);
                SENDTXT = SENDTXTs[pid].Split(';');
            }
        }
    }
}
