using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.IO;
using System.Speech.Synthesis;
using System.Net.Sockets;
using System.Threading;
using System.Data;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using System.Drawing.Imaging;
using System.Windows.Forms.DataVisualization.Charting;
using System.Management;

namespace GARSATEC
{
    class EaKeyDgn : UITypeEditor
    {
        /// <summary>
        /// Modal style gives the property an ellipsis button that opens the diagnostic.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            new AKeyDgn().RUN();
            // The value is returned unchanged, so running the diagnostic never edits the property.
            return value;
        }
    }

    class AKeyDgn
    {
        public void RUN()
        {
            string STR = "-------------------------【功能还未完善，占时不可使用！】-------------------------\r\n";
            STR += "控件版本: " + CONFIG.GEV("") + "\r\n";
            string STRs = "\r\n";
            if (CONFIG.MOD_IP_PORT_COM != null)
            {
                if (CONFIG.MOD_IP_PORT_COM.Length > 1)
                {
                    for (int I = 0; I < CONFIG.MOD_IP_PORT_COM.Length; I++)
                    {
                        STRs += CONFIG.MOD_IP_PORT_COM[I] + "\r\n";
                    }
                }
                else
                {
                    // A single entry replaces the leading blank line, and multiple entries each
                    // get their own line.
                    STRs = CONFIG.MOD_IP_PORT_COM[0] + "\r\n";
                }
            }
            STR += "通讯配置: " + STRs;
            STR += "通讯配置文件名: " + (CONFIG.configurl.Length == 0 ? "无" : CONFIG.configurl) + "\r\n";
            STR += "系统目录: " + Environment.CurrentDirectory + "\r\n";
            string ReleaseDir = new FILE().GETRELEASEDIR();
            STR += "工作目录: " + ReleaseDir + "\r\n";
            if (ReleaseDir.Length > 0)
            {
                string RootNamespace = "";
                string FrameworkVersion = "";
                string PRJFile = new FILE().GetCsproj(ReleaseDir);
                // ".csproj" alone is 7 characters, so this requires a file name before the
                // extension.
                if (PRJFile.Length > 7)
                {
                    List<string> LINES = new List<string>(File.ReadAllLines(PRJFile));
                    string TAGTXT = "";
                    // Only the first 30 lines of the project file are scanned for the two tags.
                    for (int N = 0; N < LINES.Count && N < 30; N++)
                    {
                        if (FINDLAB(LINES[N], "<RootNamespace>", "</RootNamespace>", out TAGTXT))
                        {
                            RootNamespace = TAGTXT;
                        }
                        if (FINDLAB(LINES[N], "<TargetFrameworkVersion>", "</TargetFrameworkVersion>", out TAGTXT))
                        {
                            FrameworkVersion = TAGTXT;
                        }
                    }
                    STR += "名称空间: " + RootNamespace + "\r\n";
                    STR += ".NET版本: " + FrameworkVersion + "\r\n";
                }
            }

            MessageBox.Show(STR, "一键诊断结果");
        }

        /// <summary>
        /// Both tags must be on the same line. The tags are removed and the rest is trimmed, so
        /// anything else on that line stays in TXT.
        /// </summary>
        public bool FINDLAB(string STR, string ST, string ED, out string TXT)
        {
            if (STR.IndexOf(ST) > -1 && STR.IndexOf(ED) > -1)
            {
                TXT = STR.Replace(ST, "").Replace(ED, "").Trim();
                return true;
            }
            TXT = "";
            return false;
        }
    }

    public class ALL_MODBUS
    {
        /// <summary>
        /// Send and receive have separate locks, so a reply can be decoded while another request is
        /// being built.
        /// </summary>
        object LockTXD = new object();
        object LockRXD = new object();
        object LockSEND = new object();
        public int Roffset = 2048;
        public int Xoffset;
        public int Yoffset;
        public int Doffset;
        public bool IS02MOD;
        public bool ISDIRECTADDR;
        public byte[] RxData;

        int PID;
        string IP = "127.0.0.1";
        int Port = 502;
        int Slave = 1;
        bool IsRun;
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        bool OutTime = true;
        /// <summary>
        /// Vendor detection is by substring, so a combined type such as a vendor name plus
        /// "_MODBUS_TCP" gets both the vendor offsets and the TCP settings. The checks run in
        /// order, so a later match overrides earlier offsets.
        /// </summary>
        public ALL_MODBUS(int pid, COM C)
        {
            PID = pid;
            string ConnType = C.ComType[0];
            if (ConnType.IndexOf("DELTA") > -1)
            {
                Xoffset = 1024;
                Yoffset = 1280;
                Roffset = 2048;
                Doffset = 4096;
            }
            if (ConnType.IndexOf("PANASONIC") > -1)
            {
                Roffset = 2048;
            }
            if (ConnType.IndexOf("SIEMENS") > -1)
            {
                Yoffset = 0;
                Roffset = 30000;
            }
            if (ConnType.IndexOf("KEYENCE") > -1)
            {
                Yoffset = 0;
                Roffset = 16384;
            }
            if (ConnType.IndexOf("MITSUBISHI") > -1)
            {
                Yoffset = 10000;
                Roffset = 20000;
            }
            if (ConnType.IndexOf("MODBUS_TCP") > -1)
            {
                // For TCP, ComType holds IP, port and slave in entries 1 to 3. Otherwise the slave
                // id comes from COM.SN for this PLC number.
                IP = C.ComType[1];
                Port = Convert.ToInt32(C.ComType[2]);
                Slave = Convert.ToInt32(C.ComType[3]);
            }
            else
            {
                Slave = COM.SN[C.PlcNumber];
            }
        }
        /// <summary>
        /// Standard Modbus RTU CRC: start value 0xFFFF, reflected polynomial 0xA001. The result is
        /// the input plus two bytes, low CRC byte first. Empty input returns null.
        /// </summary>
        public byte[] CRC16(byte[] data)
        {
            if (data.Length > 0)
            {
                byte[] _data = new byte[data.Length + 2];
                uint i;
                uint j;
                ushort crc = 0xffff;
                for (i = 0; i <= data.Length - 1; i++)
                {
                    crc ^= data[i];
                    for (j = 0; j <= 7; j++)
                    {
                        if ((crc & 0x1) != 0)
                        {
                            crc = (ushort)((crc >> 1) ^ 0xA001);
                        }
                        else { crc >>= 1; }
                    }
                }
                byte CRCH = (byte)((crc & 0xFF00) >> 8);
                byte CRCL = (byte)(crc & 0x00FF);
                for (int I = 0; I < data.Length; I++)
                {
                    _data[I] = data[I];
                }
                _data[_data.Length - 2] = CRCL;
                _data[_data.Length - 1] = CRCH;
                return _data;
            }
            return null;
        }

        /// <summary>
        /// Dispatch uses the PLC type name for this PID. SIEMENS is tested first, and a name that
        /// matches no group returns null.
        /// </summary>
        public byte[] TXD(COM C, byte[] TxData)
        {
            lock (LockTXD)
            {
                string CONN = PControl.PNA[PID];
                if (CONN.IndexOf("SIEMENS") > -1)
                {
                    return (new SIEMENS().TXD(this, C, TxData));
                }
                else if (new REG().IndexOfs(CONN, new string[] { "KEYENCE", "PANASONIC", "OMRON", "MITSUBISHI", "DELTA" }))
                {
                    return (new ANY_MODBUS().TXD(this, C, TxData));
                }
                else if (new REG().IndexOfs(CONN, new string[] { "ANY_MODBUS" }))
                {
                    return (new MCMD().TXD(this, C, TxData));
                }
            }
            return null;
        }

        public string RXD(COM C, byte[] Data)
        {
            lock (LockRXD)
            {
                // Serial replies can arrive in pieces, so each piece is appended to RxData until a
                // complete frame passes the CRC check. Over TCP each call brings the whole reply,
                // which replaces the buffer.
                RxData = C.ComType[0].IndexOf("MODBUS_TCP") > -1 ? Data : AddiTionalBytes(RxData, Data);
                ushort IDc = 0;
                string OutTxt = "";
                try
                {
                    if (RxData != null && RxData.Length >= 5)  //根据过来数据长度判断
                    {
                        if (RxData[0] == Slave)  //根据数据所属地址判断
                        {
                            // For serial frames the CRC is run over the whole reply, including its
                            // own two CRC bytes. An intact frame leaves a zero remainder, so the
                            // two appended bytes are both zero.
                            byte[] CRC = C.ComType[0].IndexOf("MODBUS_TCP") > -1 ? RxData : CRC16(RxData);
                            if (C.ComType[0].IndexOf("MODBUS_TCP") > -1 || (CRC[CRC.Length - 2] == 0 && CRC[CRC.Length - 1] == 0))
                            {
                                if ((RxData[1] == 3 || RxData[1] == 4))
                                {
                                    // Byte 2 is the data byte count, and data starts at byte 3.
                                    // Example: 01 03 04 00 0A 00 14 gives "%01$RD000A0014**\r".
                                    IDc = RxData[2];
                                    OutTxt = "%01$RD";
                                    for (int I = 3; I < IDc + 3; I = I + 2)
                                    {
                                        OutTxt += RxData[I].ToString("X2") + RxData[I + 1].ToString("X2");
                                    }
                                    OutTxt += "**\r";
                                }
                                if (RxData[1] == 5)
                                {
                                    OutTxt = "%01$WC**\r";
                                }
                                if (RxData[1] == 1 || RxData[1] == 2)
                                {
                                    IDc = RxData[2];
                                    OutTxt = "%01$RC";
                                    for (int I = 3; I < IDc + 3; I = I + 2)
                                    {
                                        if (new REG().IndexOfs(C.ComType[0], new string[] { "SIEMENS", "PANASONIC" }))
                                        {
                                            // For SIEMENS and PANASONIC the two bytes of each coil
                                            // word are emitted in swapped order.
                                            OutTxt += RxData[I + 1].ToString("X2") + RxData[I].ToString("X2");
                                        }
                                        else
                                        {
                                            OutTxt += RxData[I].ToString("X2") + RxData[I + 1].ToString("X2");
                                        }
                                    }
                                    OutTxt += "**\r";
                                }
                                if (RxData[1] == 16)
                                {
                                    OutTxt = "%01$WD**\r";
                                }
                                if (RxData[1] == 15)
                                {
                                    OutTxt = "%01$WC**\r";
                                }
                                // The buffer is cleared only after an accepted frame. A frame that
                                // is too short, has another slave address or fails the CRC stays
                                // buffered, and the next piece is appended to it.
                                RxData = null;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    (new PClass()).WErrTxt("MODBUS-RXD():" + ex.ToString());
                }
                return OutTxt;
            }
        }

        /// <summary>
        /// Concatenates two arrays. When DT1 is null, DT2 itself is returned, not a copy.
        /// </summary>
        public byte[] AddiTionalBytes(byte[] DT1, byte[] DT2)
        {
            if (DT1 != null)
            {
                byte[] _DT = new byte[DT1.Length + DT2.Length];
                int I = 0;
                for (int N = 0; N < DT1.Length; N++)
                {
                    _DT[N] = DT1[I];
                    I++;
                }
                I = 0;
                for (int N = DT1.Length; N < _DT.Length; N++)
                {
                    _DT[N] = DT2[I];
                    I++;
                }
                return _DT;
            }
            else
            {
                return DT2;
            }
        }

        public string ByteToHexTxt(byte[] InBytes, int len)
        {
            string ReturnHexSTR = "";
            // len must not exceed InBytes.Length.
            for (int I = 0; I < len; I++)
            {
                ReturnHexSTR += string.Format("{0:X2}", InBytes[I]);
            }
            return ReturnHexSTR;
        }

        public byte[] TSEND(byte[] WDT)
        {
            COM.SendCount[PID] += 1;
            // A call made while another send is in progress returns null at once instead of
            // waiting.
            if (!IsRun)
            {
                byte[] GetData = new byte[500];
                IsRun = true;
                try
                {
                    // The connection is opened lazily and reopened only after a failure has set
                    // OutTime. The timeouts of 1000 ms bound how long a dead link can block.
                    if (OutTime)
                    {
                        OutTime = false;
                        socket.Dispose();
                        socket = new TimeOutSocket().Connect(IP, Port, 1000);
                        socket.SendTimeout = 1000;
                        socket.ReceiveTimeout = 1000;
                    }
                    // The Modbus TCP header is 6 bytes. Transaction and protocol ids stay zero,
                    // and byte 5 holds the length of what follows. The length is one byte, so only
                    // its low 8 bits are kept. The unit id is the channel's slave, not WDT[0].
                    byte[] ADU = new byte[6 + WDT.Length];
                    ADU[5] = (byte)(WDT.Length);
                    ADU[6] = Convert.ToByte(Slave);
                    for (int I = 1; I < WDT.Length; I++)
                    {
                        ADU[6 + I] = WDT[I];
                    }
                    socket.BeginSend(ADU, 0, ADU.Length, SocketFlags.None, null, null);
                    socket.Receive(GetData);
                    // Reply byte 5 gives the length after the header. The copied array therefore
                    // starts at the unit id byte, which matches the layout RXD expects at
                    // RxData[0].
                    byte[] MT = new byte[GetData[5]];
                    Array.Copy(GetData, 6, MT, 0, MT.Length);
                    IsRun = false;
                    return MT;
                }
                catch (Exception)
                {
                    // On any failure the socket is discarded so the next call reconnects. The
                    // failure is counted in SendCount[PID + 2], and the 2 s sleep limits how fast
                    // a dead peer is retried.
                    socket.Dispose();
                    OutTime = true;
                    IsRun = false;
                    COM.SendCount[PID + 2] += 1;
                    Thread.Sleep(2000);
                }
                IsRun = false;
            }
            return null;
        }
    }
    class ANYMODBUS
    {
    }

    class ANY_MODBUS
    {
        public byte[] TXD(ALL_MODBUS MRTU, COM C, byte[] TxData)
        {
            MRTU.RxData = null;
            string[] voc = System.Text.Encoding.Default.GetString(TxData).Split(',');
            try
            {
                int COUNT = voc.Length;
                byte[] Buf = new byte[6];
                byte FUNC = 0;
                if (COUNT == 4 && voc[0] == "GET-DT" && voc[1] == "D")
                {
                    FUNC = 3;
                }
                if (COUNT == 4 && voc[0] == "SET-BIT" && (voc[1] == "Y" || voc[1] == "M"))
                {
                    FUNC = 5;
                }
                if (COUNT == 4 && voc[0] == "GET-DT" && voc[1] == "X")
                {
                    FUNC = 2;
                }
                if (COUNT == 4 && voc[0] == "GET-DT" && (voc[1] == "Y" || voc[1] == "M"))
                {
                    FUNC = 1;
                }
                if (COUNT > 3 && voc[0] == "SET-DT" && voc[1] == "D")
                {
                    FUNC = 16;
                }
                if (COUNT > 3 && voc[0] == "SET-DT" && (voc[1] == "Y" || voc[1] == "M"))
                {
                    FUNC = 15;
                }
                byte AD = 1;
                ushort NADDR = 0;
                ushort NVAL = 0;
                //当为读线圈时执行
                if (FUNC == 1 || FUNC == 2)
                {
                    NADDR = Convert.ToUInt16(voc[2].Split('.')[0]);
                    NVAL = Convert.ToUInt16(voc[3]);
                    int Noffs = 0;
                    if (voc[1] == "X") { Noffs = MRTU.Xoffset; };
                    if (voc[1] == "Y") { Noffs = MRTU.Yoffset; };
                    if (voc[1] == "M") { Noffs = MRTU.Roffset; };
                    if (C.ComType[0].IndexOf("PANASONIC") > -1 || C.ComType[0].IndexOf("OMRON") > -1 || C.ComType[0].IndexOf("DELTA") > -1)
                    {
                        // These vendors address bit relays by word, so the word number is turned
                        // into a bit number. Example on DELTA: GET-DT,Y,2,1 gives start 2*16+1280
                        // = 1312 and a count of 16 coils.
                        NADDR = (ushort)(NADDR * 16);
                        NVAL = (ushort)(NVAL * 16);
                    }
                    else
                    {
                        // The requested count is in 16-bit words, and the coil count sent is
                        // always words * 16.
                        NVAL = (ushort)(NVAL * 16);
                    }
                    Buf[0] = AD;  //节点地址
                    Buf[1] = FUNC;  //功能码
                    Buf[2] = (byte)((NADDR + Noffs) >> 8);  //高位地址
                    Buf[3] = (byte)((NADDR + Noffs) & 0xFF);  //低位地址 寄存器
                    Buf[4] = (byte)(NVAL >> 8);  //高位地址读取数量
                    Buf[5] = (byte)(NVAL & 0xFF);//低位地址读取数量
                    // Only a type name containing "_MODBUS_TCP" goes over the socket. Every other
                    // type gets a CRC added and is written to the serial port.
                    return C.ComType[0].IndexOf("_MODBUS_TCP") == -1 ? MRTUTXD(MRTU, C, Buf) : MRTU.TSEND(Buf);
                }
                //当为读寄存器时执行
                if (FUNC == 3)
                {
                    NADDR = Convert.ToUInt16(voc[2]);
                    NVAL = Convert.ToUInt16(voc[3]);
                    Buf[0] = AD;  //节点地址
                    Buf[1] = FUNC;  //功能码
                    Buf[2] = (byte)((NADDR + MRTU.Doffset) >> 8);  //高位地址
                    Buf[3] = (byte)((NADDR + MRTU.Doffset) & 0xFF);  //低位地址 寄存器
                    Buf[4] = (byte)(NVAL >> 8);  //高位地址读取数量
                    Buf[5] = (byte)(NVAL & 0xFF);//低位地址读取数量
                    return C.ComType[0].IndexOf("_MODBUS_TCP") == -1 ? MRTUTXD(MRTU, C, Buf) : MRTU.TSEND(Buf);
                }
                //当为强制线圈时执行
                if (FUNC == 5)
                {
                    string[] DT1 = voc[2].Split('.');
                    // The bit index after the dot is hex. Example: "12.A" gives 12*16+10 = 202,
                    // before the Y or M offset is added.
                    NADDR = (ushort)(Convert.ToUInt16(DT1[0]) * 16 + Convert.ToUInt16(DT1[1], 16));
                    int Noffs = voc[1] == "Y" ? MRTU.Yoffset : MRTU.Roffset;
                    int ON_OFF = Convert.ToInt32(voc[3]);
                    Buf = new byte[6];
                    Buf[0] = AD;  //节点地址
                    Buf[1] = FUNC;  //功能码
                    Buf[2] = (byte)((NADDR + Noffs) >> 8);  //高位地址
                    Buf[3] = (byte)((NADDR + Noffs) & 0xFF);  //低位地址 寄存器
                    // Modbus single-coil write: 0xFF00 switches the coil on, and 0x0000 switches
                    // it off.
                    Buf[4] = ON_OFF == 1 ? (byte)0xFF : (byte)0x00;
                    Buf[5] = 0x00;
                    return C.ComType[0].IndexOf("_MODBUS_TCP") == -1 ? MRTUTXD(MRTU, C, Buf) : MRTU.TSEND(Buf);
                }
                //当为强制多个线圈时执行
                if (FUNC == 15)
                {
                    NADDR = Convert.ToUInt16(voc[2]);
                    // The data is a hex string with 4 digits per 16-bit word. Example: "00FF1200"
                    // is 2 words, so 32 coils and a byte count of 4.
                    NVAL = (ushort)(voc[3].Length / 4);  //线圈数量 /4
                    ushort CNT = NVAL;
                    int Noffs = voc[1] == "Y" ? MRTU.Yoffset : MRTU.Roffset;
                    if (C.ComType[0].IndexOf("PANASONIC") > -1 || C.ComType[0].IndexOf("OMRON") > -1 || C.ComType[0].IndexOf("DELTA") > -1)
                    {
                        NADDR = (ushort)(NADDR * 16);
                        NVAL = (ushort)(NVAL * 16);
                    }
                    else
                    {
                        NVAL = (ushort)(NVAL * 16);
                    }
                    Buf = new byte[7 + (CNT * 2)];
                    Buf[0] = AD;  //节点地址
                    Buf[1] = FUNC;  //功能码
                    Buf[2] = (byte)((NADDR + Noffs) >> 8);  //高位地址
                    Buf[3] = (byte)((NADDR + Noffs) & 0xFF);  //低位地址 寄存器
                    Buf[4] = (byte)(NVAL >> 8);  //高位地址读取数量
                    Buf[5] = (byte)(NVAL & 0xFF);//低位地址读取数量
                    Buf[6] = (byte)(CNT * 2);//字节数
                    int N = 0;
                    for (int i = 7; i < Buf.Length; i = i + 2)
                    {
                        string VL = voc[3].Substring(N, 4);
                        // PANASONIC takes the two bytes of each word in reverse order.
                        if (C.ComType[0].IndexOf("PANASONIC") > -1)
                        {
                            Buf[i + 1] = Convert.ToByte(VL.Substring(0, 2), 16);
                            Buf[i] = Convert.ToByte(VL.Substring(2, 2), 16);
                        }
                        else
                        {
                            Buf[i] = Convert.ToByte(VL.Substring(0, 2), 16);
                            Buf[i + 1] = Convert.ToByte(VL.Substring(2, 2), 16);
                        }
                        N += 4;
                    }
                    return C.ComType[0].IndexOf("_MODBUS_TCP") == -1 ? MRTUTXD(MRTU, C, Buf) : MRTU.TSEND(Buf);
                }
                if (FUNC == 16)
                {
                    NADDR = Convert.ToUInt16(voc[2]);
                    NVAL = (ushort)(voc[3].Length / 4);
                    // A single word is sent with function 6, write single register, and the 4 hex
                    // digits are taken high byte first. Example: "1234" gives 0x12 0x34.
                    if (NVAL > 1)
                    {
                        Buf = new byte[7 + (NVAL * 2)];
                        Buf[0] = AD;  //节点地址
                        Buf[1] = FUNC;  //功能码
                        Buf[2] = (byte)((NADDR + MRTU.Doffset) >> 8);  //高位地址
                        Buf[3] = (byte)((NADDR + MRTU.Doffset) & 0xFF);  //低位地址 寄存器
                        Buf[4] = (byte)(NVAL >> 8);  //高位地址读取数量
                        Buf[5] = (byte)(NVAL & 0xFF);//低位地址读取数量
                        Buf[6] = (byte)(NVAL * 2);//字节数
                        int N = 0;
                        for (int i = 7; i < Buf.Length; i = i + 2)
                        {
                            Buf[i] = Convert.ToByte(voc[3].Substring(N, 2), 16);
                            Buf[i + 1] = Convert.ToByte(voc[3].Substring(N + 2, 2), 16);
                            N += 4;
                        }
                    }
                    else
                    {
                        Buf = new byte[6];
                        Buf[0] = AD;  //节点地址
                        Buf[1] = 6;  //功能码
                        Buf[2] = (byte)((NADDR + MRTU.Doffset) >> 8);  //高位地址
                        Buf[3] = (byte)((NADDR + MRTU.Doffset) & 0xFF);  //低位地址 寄存器
                        Buf[4] = Convert.ToByte(voc[3].Substring(0, 2), 16);
                        Buf[5] = Convert.ToByte(voc[3].Substring(2, 2), 16);
                    }
                    return C.ComType[0].IndexOf("_MODBUS_TCP") == -1 ? MRTUTXD(MRTU, C, Buf) : MRTU.TSEND(Buf);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), CONFIG.GEV("ANY_MODBUS Byte[] TXD"));
            }
            // Reached when the command matches no function code or an exception occurred. A
            // command starting with "G" (GET) yields "Rnull", and anything else yields "Wnull".
            return System.Text.Encoding.Default.GetBytes(voc[0].Substring(0, 1) == "G" ? "Rnull" : "Wnull");
        }

        public byte[] MRTUTXD(ALL_MODBUS MRTU, COM C, byte[] TD)
        {
            byte[] Buf = MRTU.CRC16(TD);
            if (C.PortIsOpen)
            {
                try
                {
                    C.serialPort.Write(Buf, 0, Buf.Length);
                    // The reply itself comes back later through RXD.
                    return System.Text.Encoding.Default.GetBytes("COM_SEND_OK");
                }
                catch (Exception)
                {
                    // A failed write marks the port closed, so later sends skip writing.
                    C.PortIsOpen = false;
                }
            }
            // A closed port or a failed write sends nothing: null.
            return null;
        }

        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                if (ADDR.Length < 2) return;
                string SEND = "";
                string IAD = "";
                string MD = "";
                //x.0控制
                string[] DATAGROUP = ADDR.Split('.');
                // Bit-of-word form such as "D100.3". The bit part must be exactly one character
                // after the dot.
                if (ADDR.Substring(ADDR.Length - 2, 1) == "." && DATAGROUP.Length == 2)
                {
                    string[] DTS = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                    if (ADDR.Substring(0, 1) == "D")
                    {
                        //设置地址
                        IAD = "SET-DT," + ADDR.Substring(0, 1) + "," + DTS[0] + ",????";
                        //读取地址
                        MD = "GET-DT," + ADDR.Substring(0, 1) + "," + DTS[0] + ",1";
                        string SB = ADDR.Substring(ADDR.Length - 1, 1);
                        // Momentary mode queues a write of 1 followed by a write of 0.
                        if (MOD == "瞬动")
                        {
                            //执行写入
                            DCON.SLADD(pid, IAD, "DPT" + SB + "-1", MD, "");
                            DCON.SLADD(pid, IAD, "DPT" + SB + "-0", MD, "");
                        }
                        if (MOD == "置位")
                        {
                            SEND = "DPT" + SB + "-1";
                            DCON.SLADD(pid, IAD, SEND, MD, "");
                        }
                        if (MOD == "复位")
                        {
                            SEND = "DPT" + SB + "-0";
                            DCON.SLADD(pid, IAD, SEND, MD, "");
                        }
                        if (MOD == "反转")
                        {
                            SEND = "DPT" + SB + "-X";
                            DCON.SLADD(pid, IAD, SEND, MD, "");
                        }
                    }
                    else if (ADDR.Substring(0, 1) == "U")
                    {
                        if (MOD == "瞬动")
                        {
                            REG.SET_BIT(pid, ADDR, 1);
                            REG.SET_BIT(pid, ADDR, 0);
                        }
                        if (MOD == "置位")
                        {
                            REG.SET_BIT(pid, ADDR, 1);
                        }
                        if (MOD == "复位")
                        {
                            REG.SET_BIT(pid, ADDR, 0);
                        }
                        if (MOD == "反转")
                        {
                            REG.SET_BIT(pid, ADDR, (ushort)(REG.GET_BIT(pid, ADDR) == 0 ? 1 : 0));
                        }
                    }
                    else
                    {
                        if (ADDR.Substring(0, 1) == "Y" || ADDR.Substring(0, 1) == "M")
                        {
                            //设置地址
                            IAD = "SET-BIT," + ADDR.Substring(0, 1) + "," + DTS[0] + "." + DTS[1];
                            //读取地址
                            MD = "GET-DT," + ADDR.Substring(0, 1) + "," + DTS[0] + ",1";
                        }
                        if (MOD == "瞬动")
                        {
                            MD = "";
                            SEND = "PT";
                            //执行写入
                            DCON.SLADD(pid, IAD + ",1", SEND, MD, "");
                            DCON.SLADD(pid, IAD + ",0", SEND, MD, "");
                        }
                        if (MOD == "置位")
                        {
                            IAD += ",1";
                            MD = "";
                            SEND = "PT";
                            DCON.SLADD(pid, IAD, SEND, MD, "");
                            // The local register image is updated at once, so readers see the new
                            // state before the PLC is polled again.
                            REG.SET_BIT(pid, ADDR, 1);
                        }
                        if (MOD == "复位")
                        {
                            IAD += ",0";
                            MD = "";
                            SEND = "PT";
                            DCON.SLADD(pid, IAD, SEND, MD, "");
                            REG.SET_BIT(pid, ADDR, 0);
                        }
                        if (MOD == "反转")
                        {
                            // The '?' makes the queued command read the current bit first, and
                            // "BF" returns its inverse to be written.
                            IAD += ",?"; //当添加问号时候读取寄存器数据
                            SEND = "BF"; //添加取反指令 读取后返回取反数据
                            DCON.SLADD(pid, IAD, SEND, MD, "");
                        }
                    }
                    return;
                }
                else if (ADDR.Substring(0, 1) == "D" || ADDR.Substring(0, 1) == "Y" || ADDR.Substring(0, 1) == "M")
                {
                    //字寄存器加减
                    if (MOD == "字加" || MOD == "字减")
                    {
                        //设置地址
                        IAD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + ",????";
                        //读取地址
                        MD = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + ",1";
                        SEND = MOD == "字加" ? "D+" : "D-";
                    }
                    //双字寄存器加减
                    if (MOD == "双字加" || MOD == "双字减")
                    {
                        //设置地址
                        IAD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + ",????????";
                        //读取地址
                        MD = "GET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1) + ",2";
                        SEND = MOD == "双字加" ? "DD+" : "DD-";
                    }
                }
                if (MOD == "字写入")
                {
                    // Parsed as signed, then only the low 16 bits are kept. Example: "-1" writes
                    // 0xFFFF.
                    uint VL = (uint)Convert.ToInt32(VSTR);
                    REG.SEND_WDs(pid, ADDR, new ushort[] { (ushort)(VL & 0xFFFF) });
                }
                if (MOD == "双字写入")
                {
                    REG.SEND_DWord(pid, ADDR, (uint)Convert.ToInt32(VSTR));
                }
                if (MOD == "多字写入")
                {
                    string[] STRs = VSTR.Split(',');
                    ushort[] Ws = new ushort[STRs.Length];
                    for (int N = 0; N < STRs.Length; N++)
                    {
                        Ws[N] = Convert.ToUInt16(STRs[N]);
                    }
                    REG.SEND_WDs(pid, ADDR, Ws);
                }
                if (MOD == "字符串写入")
                {
                    byte[] BT = System.Text.Encoding.Default.GetBytes(VSTR);
                    // Two bytes go in each word, the first byte high. An odd trailing byte takes a
                    // zero low byte. Example: "ABC" gives 0x4142, 0x4300.
                    ushort[] VL = new ushort[BT.Length / 2 + BT.Length % 2];
                    for (int N = 0; N < BT.Length; N++)
                    {
                        if ((N % 2) == 0)
                        {
                            VL[N / 2] = (ushort)(Convert.ToUInt16(BT[N]) << 8);
                        }
                        else
                        {
                            VL[N / 2] += Convert.ToUInt16(BT[N]);
                        }
                    }
                    REG.SEND_WDs(pid, ADDR, VL);
                }
                // The direct write modes above have already been sent, so only the remaining modes
                // are queued here. IAD, SEND and MD stay empty when no branch above set them.
                if (!(MOD == "无效" || MOD == "字写入" || MOD == "双字写入" || MOD == "多字写入" || MOD == "字符串写入"))
                {
                    DCON.SLADD(pid, IAD, SEND, MD, VSTR);
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("ANY_MODBUS Send_Control");
            }
        }

        //写单个位
        public void SEND_WBit(int pid, string ADDR, ushort VAL)
        {
            try
            {
                string DTType = ADDR.Substring(0, 1);
                if (DTType == "Y" || DTType == "M" || DTType == "D")
                {
                    string VL = VAL == 0 ? "0" : "1";
                    // The address text after the type letter is passed through as given, for
                    // example "M10.3".
                    string IAD = "SET-BIT," + DTType + "," + ADDR.Substring(1, ADDR.Length - 1) + "," + VL;
                    DCON.SLADD(pid, IAD, "PT", "", "");
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("ANY_PLC_16BIT SEND_WBit");
            }
        }
        //写入多个寄存器

        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                int len = VAL.Length;
                int LEN = 0;
                string DTType = ADDR.Substring(0, 1);
                int IADDR = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                // Words are sent in chunks of 16, with the remainder after the loop. Example: 40
                // words go as 0-15, 16-31, then 8 at offset 32. Exactly 16 words skip the loop and
                // go as one tail chunk, and zero words send nothing.
                for (int N = 0; N < len - 16; N = N + 16)
                {
                    ushort[] WRS = new ushort[16];
                    for (int i = 0; i < 16; i++)
                    {
                        WRS[i] = VAL[N + i];
                    }
                    SEND_SET_WD(pid, DTType + (IADDR + N).ToString(), WRS);
                    LEN = (N + 16);
                }
                if (LEN < len)
                {
                    ushort[] WRS = new ushort[len - LEN];
                    for (int i = 0; i < (len - LEN); i++)
                    {
                        WRS[i] = VAL[LEN + i];
                    }
                    SEND_SET_WD(pid, DTType + (IADDR + LEN).ToString(), WRS);
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("ANY_PLC_16BIT SEND_WDs");
            }
        }
        //写入寄存器
        void SEND_SET_WD(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                // The local image is updated before the length check, so even an empty write
                // reaches REG.SET_WORDs.
                REG.SET_WORDs(pid, ADDR, VAL);
                if (VAL.Length == 0) return;
                string VLAD = "";
                string GDL = "";
                string DTType = ADDR.Substring(0, 1);
                if (DTType == "Y" || DTType == "M" || DTType == "D")
                {
                    VLAD = "SET-DT," + ADDR.Substring(0, 1) + "," + ADDR.Substring(1, ADDR.Length - 1).PadLeft(4, '0') + ",";
                    for (int N = 0; N < VAL.Length; N++)
                    {
                        // Each word becomes 4 hex digits with the low byte first. Example: 0x1234
                        // becomes "3412". The address is padded to 4 digits.
                        GDL = VAL[N].ToString("x").PadLeft(4, '0').ToUpper();
                        VLAD += GDL.Substring(2, 2) + GDL.Substring(0, 2);
                    }
                    DCON.SLADD(pid, VLAD, "WDTs", "", "");
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("ANY_PLC_16BIT SIEMENS SEND_SET_WD");
            }
        }

        //读单个/寄存器
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            try
            {
                string DTType = ADDR.Substring(0, 1);
                if (DTType == "X" || DTType == "Y" || DTType == "M" || DTType == "D")
                {
                    int LEN = 0;
                    // Reads are split into chunks of 16 words the same way SEND_WDs splits writes.
                    for (int N = 0; N < len - 16; N = N + 16)
                    {
                        SEND_SET_RD(pid, ADDR.Substring(0, 1) + (Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1)) + N).ToString(), 16);
                        LEN = (N + 16);
                    }
                    if (LEN < len)
                    {
                        SEND_SET_RD(pid, ADDR.Substring(0, 1) + (Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1)) + LEN).ToString(), (len - LEN));
                    }
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS SEND_RDs");
            }
        }
        void SEND_SET_RD(int pid, string ADDR, int VAL)
        {
            try
            {
                // Any count below 1 is raised to a single-word read.
                if (VAL < 1) VAL = 1;
                string RDAD = "";
                string DTType = ADDR.Substring(0, 1);
                if (DTType == "X" || DTType == "Y" || DTType == "M" || DTType == "D")
                {
                    RDAD = "GET-DT," + DTType + "," + ADDR.Substring(1, ADDR.Length - 1) + "," + VAL.ToString();
                    DCON.SLADD(pid, "", "RDTs", RDAD, "");
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS SEND_SET_RD");
            }
        }
        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            try
            {
                int ADDR = 0;
                string WDTs = "";
                string WDT = "";
                if (C == "RDTs")
                {
                    string[] voc = R.Split(',');
                    if (voc[0] == "GET-DT")
                    {
                        // Strips the 6-character header "%01$RD" and the 3-character trailer
                        // "**\r" that RXD produces.
                        WDTs = Txt.Substring(6, Txt.Length - 9);
                        ADDR = Convert.ToInt32(voc[2]);
                        for (int SS = 0; (SS * 4) < WDTs.Length; SS++)
                        {
                            WDT = WDTs.Substring(SS * 4, 4);
                            // Each 4-digit group has its byte pairs swapped back before parsing.
                            // Example: "3412" is stored as 0x1234 at the address plus the group
                            // index.
                            REG.SET_WORD(pid, voc[1] + (ADDR + SS).ToString(), Convert.ToUInt16(WDT.Substring(2, 2) + WDT.Substring(0, 2), 16));
                        }

                    }
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS RXD_Hand");
            }
        }

    }
}
