using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GARSATEC
{
    /// <summary>
    /// 基恩士 KV 上位链路通讯（KEYENCE_HOSTLINK_COM 串口 / KEYENCE_HOSTLINK_TCP）。TXD 把 KEYENCE 地址层的内部命令
    /// 译成上位链路命令行发出，RXD 把应答行译回内部应答文本：读 "%01$RD" + 每字四位十六进制（高字节在前）+ "**\r"，
    /// 写 "%01$WD**\r"。
    /// </summary>
    public class KEYENCE_HOSTLINK_COM
    {
        private int PID;
        private string IP = "127.0.0.1";
        private int Port = 8501;
        /// <summary>
        /// 串口：PLC 对 "CR" 答 "CC" 之后才收命令。
        /// </summary>
        bool CONNECTED = false;
        byte[] RxData = new byte[0];
        private object LockTXD = new object();
        private object LockRXD = new object();
        /// <summary>
        /// TCP 类型时 ComType[1] 是 IP、ComType[2] 是端口，第一次发送时才连接。
        /// </summary>
        public KEYENCE_HOSTLINK_COM(int pid, COM C)
        {
            PID = pid;
            if (C.ComType[0].IndexOf("KEYENCE_HOSTLINK_TCP") > -1)
            {
                IP = C.ComType[1]; Port = Convert.ToInt32(C.ComType[2]);
            }
        }
        /// <summary>
        /// 内部命令 -> 命令行。区 Y 是 R、M 是 MR、D 是 DM，字一律按 .U（十进制）：
        /// "GET-DT,D,100,2" -> "RDS DM100.U 2\r"，"SET-DT,Y,1000,000A00FF" -> "WRS R1000.U 2 10 255\r"，
        /// "SET-BIT,M,1015,1" -> "ST MR1015\r"（0 则 "RS"）。上位链路没有的（X 区、DM 的位）返回 ""。
        /// </summary>
        public string CMD(string TXT)
        {
            string[] V = TXT.Split(',');
            // A '.' in the address (a bit inside a word) also yields "".
            string DEV = V.Length != 4 || V[2].IndexOf('.') > -1 ? "" : V[1] == "Y" ? "R" : V[1] == "M" ? "MR" : V[1] == "D" ? "DM" : "";
            if (DEV == "") return "";
            DEV += V[2];
            if (V[0] == "GET-DT")
            {
                // V[3] is the word count and is sent in decimal.
                return "RDS " + DEV + ".U " + Convert.ToInt32(V[3]) + "\r";
            }
            if (V[0] == "SET-DT")
            {
                // V[3] carries 4 hex digits per word, so the count is its length / 4. For example,
                // "000A00FF" gives 2 words, 10 and 255, and a trailing partial group is dropped.
                string S = "WRS " + DEV + ".U " + (V[3].Length / 4);
                for (int i = 0; i + 4 <= V[3].Length; i += 4)
                {
                    S += " " + Convert.ToUInt16(V[3].Substring(i, 4), 16);
                }
                return S + "\r";
            }
            // D-area bits yield "", since DM has no bit command here.
            if (V[0] == "SET-BIT" && V[1] != "D")
            {
                return (V[3] == "0" ? "RS " : "ST ") + DEV + "\r";
            }
            return "";
        }
        /// <summary>
        /// TCP 经 TSEND 收回整条应答；串口写出后返回 "COM_SEND_OK"，应答由 COM 的串口事件交给 RXD。
        /// 译不出的命令返回 "Rnull"（读）或 "Wnull"（写），COM 丢掉它接着走。
        /// </summary>
        public byte[] TXD(COM C, byte[] TxData)
        {
            lock (LockTXD)
            {
                string TXT = Encoding.Default.GetString(TxData);
                string S = "";
                try
                {
                    // A malformed command is logged and S stays "".
                    S = CMD(TXT);
                }
                catch (Exception)
                {
                    new PClass().WErrTxt("KEYENCE_HOSTLINK TXD:" + TXT);
                }
                if (S == "")
                {
                    // Commands starting with G are reads.
                    return Encoding.Default.GetBytes(TXT.StartsWith("G") ? "Rnull" : "Wnull");
                }
                if (C.ComType[0].IndexOf("_TCP") > -1)
                {
                    return TSEND(Encoding.Default.GetBytes(S));
                }
                // 未答 "CC" 前先发 "CR"；队首命令在 COM 的串口超时后重发
                if (CONNECTED == false)
                {
                    // The real command is replaced by CR until "CC" arrives.
                    S = "CR\r";
                }
                if (C.PortIsOpen)
                {
                    try
                    {
                        C.serialPort.Write(S);
                    }
                    catch (Exception)
                    {
                        // A failed write marks the port closed, but COM_SEND_OK is still returned.
                        C.PortIsOpen = false;
                    }
                }
                return Encoding.Default.GetBytes("COM_SEND_OK");
            }
        }
        private Socket socket;
        bool OutTime = true;
        /// <summary>
        /// 发出一行，收到 CR LF 为止；失败时丢掉连接、等 2 秒并返回 null，下次重新连接。
        /// </summary>
        public byte[] TSEND(byte[] WDT)
        {
            try
            {
                if (OutTime == true)
                {
                    // Cleared before connecting; the catch sets it back, so a failed connect is
                    // retried on the next call.
                    OutTime = false;
                    socket = new TimeOutSocket().Connect(IP, Port, 1000);
                    socket.SendTimeout = 1000; socket.ReceiveTimeout = 1000;
                }
                return TimeOutSocket.SendUntil(socket, WDT, (byte)'\n', 8192);
            }
            catch (Exception ex)
            {
                if (socket != null) socket.Dispose();
                OutTime = true;
                COM.ErrTxt += DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + " : KEYENCE_HOSTLINK " + ex.Message + "\r\n";
                // This runs inside TXD's lock, so every send on this channel waits out the 2
                // seconds.
                Thread.Sleep(2000);
            }
            return null;
        }
        /// <summary>
        /// 应答行 -> 内部应答："00010 65535\r\n" -> "%01$RD000AFFFF**\r"，"OK\r\n" -> "%01$WD**\r"。
        /// 串口分几次到达的凑齐 CR LF 再译；"CC" 记下已连接；E0… 错误应答和不全的返回 ""。
        /// </summary>
        public string RXD(COM C, byte[] Data)
        {
            lock (LockRXD)
            {
                // TCP replies arrive whole, so the buffer starts empty; serial data accumulates
                // across calls.
                byte[] B = C.ComType[0].IndexOf("_TCP") > -1 ? new byte[0] : RxData;
                RxData = new byte[B.Length + Data.Length];
                B.CopyTo(RxData, 0); Data.CopyTo(RxData, B.Length);
                string T = Encoding.Default.GetString(RxData);
                // An incomplete line stays in RxData and waits for the next chunk.
                if (!T.EndsWith("\r\n")) return "";
                // Cleared before parsing, so a line that fails to parse is not parsed again.
                RxData = new byte[0];
                T = T.Trim();
                try
                {
                    // Once "CC" arrives, TXD sends real commands instead of "CR".
                    if (T == "CC")
                    {
                        CONNECTED = true;
                        return "";
                    }
                    if (T == "OK") return "%01$WD**\r";
                    string R = "%01$RD";
                    foreach (string W in T.Split(' '))
                    {
                        // Each decimal word becomes 4 hex digits (10 -> 000A, 65535 -> FFFF). A
                        // non-numeric word such as an E0 error code throws and yields "".
                        R += Convert.ToUInt16(W).ToString("X4");
                    }
                    return R + "**\r";
                }
                catch (Exception)
                {
                    new PClass().WErrTxt("KEYENCE_HOSTLINK RXD:" + T);
                }
                return "";
            }
        }
    }
}
