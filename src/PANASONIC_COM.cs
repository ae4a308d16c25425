using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GARSATEC
{
    /// <summary>
    /// 松下 Mewtocol 通讯（PANASONIC_MEWTOCOL_COM 串口 / PANASONIC_MEWTOCOL_TCP）。TXD 把 PANASONIC 地址层的内部命令
    /// 译成 Mewtocol 帧发出。Mewtocol 的应答本就是内部应答的样子（字四位十六进制、低字节在前），RXD 校验 BCC 后
    /// 把站号换成 01、BCC 换成 "**"：读 "%01$RD…**\r" / "%01$RC…**\r"，写 "%01$WD**\r" / "%01$WC**\r"。
    /// </summary>
    public class PANASONIC_COM
    {
        private int PID;
        private string IP = "127.0.0.1";
        private int Port = 9094;
        /// <summary>
        /// 站号两位十进制，取 COM.SN（串口配置的站号），没有时 01。
        /// </summary>
        string ST = "01";
        byte[] RxData = new byte[0];
        private object LockTXD = new object();
        private object LockRXD = new object();
        /// <summary>
        /// TCP 类型时 ComType[1] 是 IP、ComType[2] 是端口，第一次发送时才连接。
        /// </summary>
        public PANASONIC_COM(int pid, COM C)
        {
            PID = pid;
            // Below 1 the station stays "01". "D2" pads, so 5 gives "05".
            if (COM.SN[pid] > 0) ST = COM.SN[pid].ToString("D2");
            if (C.ComType[0].IndexOf("PANASONIC_MEWTOCOL_TCP") > -1)
            {
                // The port text must be an integer, or construction throws.
                IP = C.ComType[1]; Port = Convert.ToInt32(C.ComType[2]);
            }
        }
        /// <summary>
        /// 异或 BCC：从 "%" 到 BCC 前每个字符异或，两位大写十六进制。
        /// </summary>
        public static string BCC(string TXT)
        {
            int X = 0;
            foreach (byte B in Encoding.ASCII.GetBytes(TXT)) X ^= B;
            return X.ToString("X2");
        }
        /// <summary>
        /// 内部命令 -> Mewtocol 帧。区 D 是 DT，X、Y、M 是触点字 WX、WY、WR：
        /// "GET-DT,D,100,2" -> "%01#RDD0010000101" + BCC + "\r"，"SET-DT,Y,1,3412" -> "%01#WCCY000100013412…"，
        /// "GET-DT,M,5,2" -> "%01#RCCR00050006…"，"SET-BIT,Y,1.A,1" -> "%01#WCSY001A1…"。其它返回 ""。
        /// </summary>
        public string CMD(string TXT)
        {
            string[] V = TXT.Split(',');
            // Exactly four fields are required, or the result is "".
            if (V.Length != 4) return "";
            string F = "";
            // D gets no letter here and takes the DT path below.
            string A = V[1] == "X" ? "X" : V[1] == "Y" ? "Y" : V[1] == "M" ? "R" : "";
            if (V[0] == "SET-BIT")
            {
                string[] B = V[2].Split('.');
                // The contact number is three decimal digits plus the hex bit: "Y,1.A,1" gives
                // "Y001A1".
                if (A != "" && B.Length == 2) F = "#WCS" + A + Convert.ToInt32(B[0]).ToString("D3") + B[1] + V[3];
            }
            else if (V[1] == "D" || A != "")
            {
                int N = Convert.ToInt32(V[2]);
                // For writes the count comes from the data: 8 hex characters are 2 words.
                int L = V[0] == "GET-DT" ? Convert.ToInt32(V[3]) : V[3].Length / 4;
                // DT numbers use five digits and contacts four. The end word is start+count-1:
                // "D,100,2" gives "D0010000101".
                string H = V[1] == "D" ? "D" + N.ToString("D5") + (N + L - 1).ToString("D5") : A + N.ToString("D4") + (N + L - 1).ToString("D4");
                if (V[0] == "GET-DT") F = (V[1] == "D" ? "#RD" : "#RCC") + H;
                if (V[0] == "SET-DT") F = (V[1] == "D" ? "#WD" : "#WCC") + H + V[3];
            }
            if (F == "") return "";
            F = "%" + ST + F;
            return F + BCC(F) + "\r";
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
                    S = CMD(TXT);
                }
                catch (Exception)
                {
                    new PClass().WErrTxt("PANASONIC_MEWTOCOL TXD:" + TXT);
                }
                if (S == "")
                {
                    // Only reads start with "G", so everything else is treated as a write.
                    return Encoding.Default.GetBytes(TXT.StartsWith("G") ? "Rnull" : "Wnull");
                }
                if (C.ComType[0].IndexOf("_TCP") > -1)
                {
                    return TSEND(Encoding.Default.GetBytes(S));
                }
                if (C.PortIsOpen)
                {
                    try
                    {
                        C.serialPort.Write(S);
                    }
                    catch (Exception)
                    {
                        // A failed write marks the port closed but still returns COM_SEND_OK.
                        C.PortIsOpen = false;
                    }
                }
                return Encoding.Default.GetBytes("COM_SEND_OK");
            }
        }
        private Socket socket;
        bool OutTime = true;
        /// <summary>
        /// 发出一帧，收到 CR 为止；失败时丢掉连接、等 2 秒并返回 null，下次重新连接。
        /// </summary>
        public byte[] TSEND(byte[] WDT)
        {
            try
            {
                // OutTime true means there is no live connection.
                if (OutTime == true)
                {
                    OutTime = false;
                    socket = new TimeOutSocket().Connect(IP, Port, 1000);
                    socket.SendTimeout = 1000; socket.ReceiveTimeout = 1000;
                }
                // Reading stops at CR or 2048 bytes.
                return TimeOutSocket.SendUntil(socket, WDT, (byte)'\r', 2048);
            }
            catch (Exception ex)
            {
                if (socket != null) socket.Dispose();
                OutTime = true;
                COM.ErrTxt += DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + " : PANASONIC_MEWTOCOL " + ex.Message + "\r\n";
                // This runs inside LockTXD, so other sends on this channel wait out the 2 seconds
                // as well.
                Thread.Sleep(2000);
            }
            return null;
        }
        /// <summary>
        /// 串口分几次到达的凑齐 CR 再译。BCC 不对、错误应答（"%01!41…"）和不全的返回 ""。
        /// </summary>
        public string RXD(COM C, byte[] Data)
        {
            lock (LockRXD)
            {
                // TCP replies arrive whole. Serial data is appended to earlier fragments.
                byte[] B = C.ComType[0].IndexOf("_TCP") > -1 ? new byte[0] : RxData;
                RxData = new byte[B.Length + Data.Length];
                B.CopyTo(RxData, 0); Data.CopyTo(RxData, B.Length);
                string T = Encoding.Default.GetString(RxData);
                if (!T.EndsWith("\r")) return "";
                // The buffer is cleared once CR arrives, even if the frame is then rejected.
                RxData = new byte[0];
                int L = T.Length;
                // 9 is the shortest frame, "%01$WD" plus BCC plus CR. "**" passes in place of a
                // BCC. An error reply has "!" at index 3 and fails.
                if (L < 9 || T.Substring(0, 1) != "%" || T.Substring(3, 1) != "$" || (T.Substring(L - 3, 2) != "**" && T.Substring(L - 3, 2) != BCC(T.Substring(0, L - 3))))
                {
                    new PClass().WErrTxt("PANASONIC_MEWTOCOL RXD:" + T);
                    return "";
                }
                // "%05$RD1234" + BCC + "\r" becomes "%01$RD1234**\r", so readers can rely on fixed
                // offsets.
                return "%01" + T.Substring(3, L - 6) + "**\r";
            }
        }
    }
}
