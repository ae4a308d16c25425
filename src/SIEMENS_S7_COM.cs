using System;
using System.Text;
using System.Net.Sockets;
using System.Threading;

namespace GARSATEC
{
    /// <summary>
    /// 西门子 S7 通讯（S7comm，ISO-on-TCP，RFC 1006）。ComType[1] 是 IP，ComType[2] 是端口（PLC 上为 102）。
    /// 第一次发送时才连接：COTP 连接（本地 TSAP 0x0100，远程 0x0101 即机架 0 槽 1），再建立 S7 通讯；
    /// 之后每条内部命令是一个读变量或写变量。区域 I、Q、M、DB&lt;n&gt;，V 按 S7-200 的做法是 DB1；地址以字节计。
    /// </summary>
    class SIEMENS_S7_COM
    {
        private int PID; private bool IsRun = false;
        private string IP = "127.0.0.1";
        private int Port = 102;
        private Socket socket;
        /// <summary>
        /// OutTime true means the next send must connect first. It starts true, so the first send
        /// connects.
        /// </summary>
        bool OutTime = true;
        /// <summary>
        /// Wraps from 65535 back to 0.
        /// </summary>
        ushort PDUREF = 0;
        // 最近一条命令是读（R）还是写（W），RXD 按它给出回复文本
        string RW = "R";
        private object LockTXD = new object();
        private object LockRXD = new object();

        public SIEMENS_S7_COM(int pid, COM C)
        {
            PID = pid;
            IP = C.ComType[1];
            // A non-numeric port leaves Port at 0, not 102.
            int.TryParse(C.ComType[2], out Port);
        }

        /// <summary>
        /// 内部命令 "GET-DT,区,地址,字节数"、"SET-DT,区,地址,十六进制字节"、"SET-BIT,区,地址.位,0|1"，
        /// DB 的地址写成 "DB号.字节"，例如 "GET-DT,DB,1.10,4" 读 DB1 的第 10 到 13 字节。
        /// 返回 PLC 的回复；认不出的命令返回 "Rnull"（G 开头）或 "Wnull"。
        /// </summary>
        public byte[] TXD(COM C, byte[] TxData)
        {
            lock (LockTXD)
            {
                string[] CMDS = Encoding.Default.GetString(TxData).Split(',');
                try
                {
                    if (CMDS.Length == 4)
                    {
                        byte AREA = 0; int DB = 0; int N = 0;
                        string[] AD = CMDS[2].Split('.');
                        switch (CMDS[1])
                        {
                            case "I": AREA = 0x81; break;
                            case "Q": AREA = 0x82; break;
                            case "M": AREA = 0x83; break;
                            // V maps to DB1, so V100 and DB1.100 are the same bytes.
                            case "V": AREA = 0x84; DB = 1; break;
                            case "DB": AREA = 0x84; DB = Convert.ToInt32(AD[0]); N = 1; break;
                        }
                        // S7 的地址以位计：字节号乘 8，位写入再加位号
                        int ADR = Convert.ToInt32(AD[N]) * 8;
                        // An unknown area leaves AREA at 0, falls past all three branches, and
                        // returns Rnull or Wnull.
                        if (AREA > 0 && CMDS[0] == "GET-DT")
                        {
                            RW = "R";
                            // The count is in bytes, taken straight from the command.
                            return TSEND(S7(PARA(4, 2, Convert.ToInt32(CMDS[3]), DB, AREA, ADR), new byte[0]));
                        }
                        if (AREA > 0 && CMDS[0] == "SET-DT")
                        {
                            RW = "W";
                            // Two hex digits per byte. An odd trailing digit is ignored.
                            int LEN = CMDS[3].Length / 2;
                            byte[] DATA = new byte[4 + LEN];
                            // The data length is given in bits: 3 bytes gives 0x0018.
                            DATA[1] = 4; DATA[2] = (byte)((LEN * 8) >> 8); DATA[3] = (byte)(LEN * 8);
                            for (int i = 0; i < LEN; i++)
                            {
                                DATA[4 + i] = Convert.ToByte(CMDS[3].Substring(i * 2, 2), 16);
                            }
                            return TSEND(S7(PARA(5, 2, LEN, DB, AREA, ADR), DATA));
                        }
                        if (AREA > 0 && CMDS[0] == "SET-BIT")
                        {
                            RW = "W";
                            // Adds the bit number to the bit address: M10.3 gives 10*8+3 = 83.
                            ADR += Convert.ToInt32(AD[N + 1]);
                            // One-bit data item with a length of 1 bit. Anything but "0" writes 1.
                            return TSEND(S7(PARA(5, 1, 1, DB, AREA, ADR), new byte[] { 0, 3, 0, 1, (byte)(CMDS[3] == "0" ? 0 : 1) }));
                        }
                    }
                }
                catch (Exception EX)
                {
                    new PClass().WErrTxt("SIEMENS_S7_COM TXD:" + EX.Message);
                }
                // Also reached after an exception, with R or W chosen from the command's first
                // letter.
                return Encoding.Default.GetBytes(CMDS[0].StartsWith("G") ? "Rnull" : "Wnull");
            }
        }

        /// <summary>
        /// 读写变量的参数块（一项）：功能 4 读 / 5 写，传输类型 1 位 / 2 字节，个数，DB 号，区，位地址。
        /// </summary>
        private byte[] PARA(byte FUN, byte TS, int LEN, int DB, byte AREA, int ADR)
        {
            // The address has 3 bytes of bits, so the highest reachable byte is 2097151. LEN and
            // DB are cut to 16 bits.
            return new byte[] { FUN, 1, 0x12, 0x0A, 0x10, TS, (byte)(LEN >> 8), (byte)LEN, (byte)(DB >> 8), (byte)DB, AREA, (byte)(ADR >> 16), (byte)(ADR >> 8), (byte)ADR };
        }

        /// <summary>
        /// TPKT（4 字节）+ COTP 数据（02 F0 80）+ S7 作业头（10 字节）+ 参数 + 数据。
        /// </summary>
        private byte[] S7(byte[] PARAM, byte[] DATA)
        {
            PDUREF++;
            // 17 = 4 TPKT + 3 COTP + 10 header. A 14-byte read parameter gives a 31-byte frame.
            int L = 17 + PARAM.Length + DATA.Length;
            byte[] TD = new byte[L];
            new byte[] { 3, 0, (byte)(L >> 8), (byte)L, 2, 0xF0, 0x80, 0x32, 1, 0, 0, (byte)(PDUREF >> 8), (byte)PDUREF, (byte)(PARAM.Length >> 8), (byte)PARAM.Length, (byte)(DATA.Length >> 8), (byte)DATA.Length }.CopyTo(TD, 0);
            PARAM.CopyTo(TD, 17);
            DATA.CopyTo(TD, 17 + PARAM.Length);
            return TD;
        }

        public byte[] TSEND(byte[] WDT)
        {
            // 同 MC 3E：每次都计数，正在发送时返回 null
            COM.SendCount[PID]++; if (IsRun == true) { return null; } IsRun = true;
            try
            {
                if (OutTime == true)
                {
                    OutTime = false;
                    // Connecting, sending and receiving each time out after 1000 ms.
                    socket = new TimeOutSocket().Connect(IP, Port, 1000);
                    socket.SendTimeout = 1000; socket.ReceiveTimeout = 1000;
                    // COTP 连接请求：TPDU 1024，本地 TSAP 0x0100，远程 TSAP 0x0101
                    TPKT(new byte[] { 3, 0, 0, 22, 17, 0xE0, 0, 0, 0, 1, 0, 0xC0, 1, 0x0A, 0xC1, 2, 1, 0, 0xC2, 2, 1, 1 });
                    // 建立 S7 通讯：各 1 个并行作业，PDU 480 字节
                    TPKT(S7(new byte[] { 0xF0, 0, 0, 1, 0, 1, 1, 0xE0 }, new byte[0]));
                }
                byte[] data = TPKT(WDT);
                IsRun = false; return data;
            }
            catch (Exception ex)
            {
                // 断开后下次重新连接
                if (socket != null) { socket.Close(); }
                // The counter at 2 + PID counts failures.
                OutTime = true; IsRun = false; COM.SendCount[2 + PID]++;
                COM.ErrTxt += DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + " : " + ex.Message + "\r\n";
                // The sleep happens inside LockTXD, so other sends wait the full 2 seconds.
                Thread.Sleep(2000);//通讯失败，等待2秒
            }
            return null;
        }

        /// <summary>
        /// 发出一帧，按回复 TPKT 头里的长度收齐。对方断开时抛出。
        /// </summary>
        private byte[] TPKT(byte[] WDT)
        {
            socket.Send(WDT);
            byte[] GetData = new byte[4];
            int n = 0;
            while (n < GetData.Length)
            {
                int r = socket.Receive(GetData, n, GetData.Length - n, SocketFlags.None);
                if (r == 0) { throw new SocketException((int)SocketError.ConnectionReset); }
                n += r;
                // After the 4 header bytes, the buffer grows to the full TPKT length and filling
                // continues from byte 4. A frame of exactly 4 bytes ends the loop there.
                if (n == 4 && GetData.Length == 4) { Array.Resize(ref GetData, (GetData[2] << 8) + GetData[3]); }
            }
            return GetData;
        }

        /// <summary>
        /// 读变量的回复成为 "%01$RD" 加每字节两位十六进制再加 "**\r"，写变量的回复成为 "%01$WD**\r"。
        /// PLC 拒绝（头部错误类不为 0，或项返回码不是 0xFF）时记入错误，回复不带数据，这条命令就此放下。
        /// 不是 S7 确认帧的回复给 ""。
        /// </summary>
        public string RXD(COM C, byte[] RxData)
        {
            lock (LockRXD)
            {
                string RxTXT = "";
                try
                {
                    // Needs protocol id 0x32 at byte 7 and message type 3 (acknowledge with data)
                    // at byte 8.
                    if (RxData != null && RxData.Length >= 19 && RxData[7] == 0x32 && RxData[8] == 3)
                    {
                        // Checks the header error class and code at 17–18 and the first item's
                        // return code at 21. Every job carries one item.
                        if (RxData[17] != 0 || RxData[18] != 0 || RxData.Length < 22 || RxData[21] != 0xFF)
                        {
                            new PClass().WErrTxt("SIEMENS_S7_COM RXD:" + new REG().ByteToHexTxt(RxData));
                            // RW comes from the most recent TXD.
                            return "%01$" + RW + "D**\r";
                        }
                        RxTXT = "%01$" + RW + "D";
                        // 读的数据从第 25 字节起（返回码、传输类型、两字节长度之后）
                        for (int i = 25; RW == "R" && i < RxData.Length; i++)
                        {
                            RxTXT += RxData[i].ToString("X2");
                        }
                        RxTXT += "**\r";
                    }
                }
                catch (Exception ex)
                {
                    new PClass().WErrTxt("SIEMENS_S7_COM RXD:" + ex.ToString());
                }
                return RxTXT;
            }
        }
    }
}
