using System;
using System.Net.Sockets;
using System.Threading;

namespace GARSATEC
{
    /// <summary>
    /// 欧姆龙 FINS/TCP 通讯。The internal commands become FINS memory area read (0101) and write
    /// (0102) commands on CIO (area Y), W (area M) and DM (area D), sent in FINS/TCP frames after
    /// the node address handshake. OMRON_HOSTLINK_COM sends the same FINS commands as Host Link
    /// text.
    /// </summary>
    class OMRON_FINS_TCP_COM
    {
        /// <summary>
        /// ComType[1] is the IP address and ComType[2] the port. No connection is opened until the
        /// first send.
        /// </summary>
        public OMRON_FINS_TCP_COM(int pid, COM C)
        {
            IP = C.ComType[1];
            int.TryParse(C.ComType[2], out Port);
        }
        /// <summary>
        /// Turns "GET-DT,D,100,2", "SET-DT,M,10,000A00FF" or "SET-BIT,Y,100.A,1" into the FINS
        /// command code and its parameters: 01 01 82 00 64 00 00 02, 01 02 B1 00 0A 00 00 02 00 0A
        /// 00 FF and 01 02 30 00 64 0A 00 01 01. Word areas are CIO B0, W B1 and DM 82; the bit
        /// areas are 80 less (30, 31, 02). Any other command or area gives null.
        /// </summary>
        public static byte[] FINS_CMD(string[] TxTXT)
        {
            int AR = TxTXT.Length != 4 ? 0 : TxTXT[1] == "Y" ? 0xB0 : TxTXT[1] == "M" ? 0xB1 : TxTXT[1] == "D" ? 0x82 : 0;
            if (AR == 0)
            {
                return null;
            }
            string[] adrs = TxTXT[2].Split('.');
            int ADR = Convert.ToInt32(adrs[0]);
            int Nums = 1;
            byte[] DT = new byte[0];
            if (TxTXT[0] == "GET-DT")
            {
                Nums = Convert.ToInt32(TxTXT[3]);
            }
            else if (TxTXT[0] == "SET-DT")
            {
                // Each data word is four hex characters, high byte first, as FINS sends it.
                Nums = TxTXT[3].Length / 4;
                DT = new byte[Nums * 2];
                for (int i = 0; i < DT.Length; i++)
                {
                    DT[i] = Convert.ToByte(TxTXT[3].Substring(i * 2, 2), 16);
                }
            }
            else if (TxTXT[0] == "SET-BIT")
            {
                // One bit, one data byte: 01 sets it and 00 resets it.
                AR -= 0x80;
                DT = new byte[] { (byte)(Convert.ToInt32(TxTXT[3]) == 0 ? 0 : 1) };
            }
            else
            {
                return null;
            }
            byte[] CMD = new byte[8 + DT.Length];
            CMD[0] = 0x01;
            CMD[1] = (byte)(TxTXT[0] == "GET-DT" ? 0x01 : 0x02);
            CMD[2] = (byte)AR;
            CMD[3] = (byte)(ADR >> 8);
            CMD[4] = (byte)ADR;
            CMD[5] = (byte)(adrs.Length > 1 ? Convert.ToInt32(adrs[1], 16) : 0);
            CMD[6] = (byte)(Nums >> 8);
            CMD[7] = (byte)Nums;
            DT.CopyTo(CMD, 8);
            return CMD;
        }
        /// <summary>
        /// Reads a FINS response from index i on (command code, end code, data) into the internal
        /// reply text: a read gives "%01$RD" plus the data as hex, two bytes per word, and "**\r";
        /// a write gives "%01$WD**\r". An end code other than normal completion gives "" (the
        /// top bit of the main code and the top two of the sub code are flags, not errors).
        /// </summary>
        public static string FINS_RXD(byte[] RxData, int i)
        {
            if (RxData.Length < i + 4 || RxData[i] != 0x01 || (RxData[i + 2] & 0x7F) != 0 || (RxData[i + 3] & 0x3F) != 0)
            {
                new PClass().WErrTxt("OMRON FINS_RXD:" + new REG().ByteToHexTxt(RxData));
                return "";
            }
            if (RxData[i + 1] == 0x02)
            {
                return "%01$WD**\r";
            }
            return "%01$RD" + new REG().ByteToHexTxt(new DCON().BytesIntercept(RxData, i + 4, RxData.Length - i - 4)) + "**\r";
        }

        /// <summary>
        /// Sends the FINS command for one internal command and returns the FINS/TCP reply, or null
        /// after a failed send, so COM tries again. A command FINS_CMD cannot build, or a reply
        /// with an error end code, gives "Rnull" or "Wnull": COM drops the item and goes on
        /// instead of waiting for reply text that never comes.
        /// </summary>
        public byte[] TXD(COM C, byte[] TxData)
        {
            lock (LockTXD)
            {
                string[] TxTXT = System.Text.Encoding.Default.GetString(TxData).Split(',');
                try
                {
                    byte[] CMD = FINS_CMD(TxTXT);
                    if (CMD != null)
                    {
                        byte[] RD = TSEND(CMD);
                        if (RD == null || FINS_RXD(RD, 26) != "")
                        {
                            return RD;
                        }
                    }
                }
                catch (Exception ex)
                {
                    new PClass().WErrTxt("OMRON_FINS_TCP TXD:" + ex.ToString());
                }
                return System.Text.Encoding.Default.GetBytes((TxTXT[0].Substring(0, 1) == "G") ? "Rnull" : "Wnull");
            }
        }
        private string IP = "127.0.0.1";
        private int Port = 9600;
        private Socket socket;
        bool OutTime = true;
        /// <summary>
        /// The FINS node addresses of this client (SA1) and of the PLC (DA1), as the handshake
        /// gave them.
        /// </summary>
        byte SA1 = 0, DA1 = 0;
        /// <summary>
        /// Sends one FINS/TCP frame (command 2: FINS header, then CMD) and returns the whole reply,
        /// or null after a failure. On the first call, and after any failure, the socket is
        /// reconnected with a 1 s timeout and the node addresses are asked for again (command 0
        /// with client node 0, answered by command 1 with the client and server nodes).
        /// </summary>
        public byte[] TSEND(byte[] CMD)
        {
            try
            {
                if (OutTime == true)
                {
                    socket = new TimeOutSocket().Connect(IP, Port, 1000);
                    socket.SendTimeout = 1000; socket.ReceiveTimeout = 1000;
                    socket.Send(HEAD(0, 4));
                    byte[] R = RECV();
                    if (R.Length < 24 || R[11] != 0x01 || R[15] != 0x00)
                    {
                        throw new Exception("FINS/TCP node address: " + new REG().ByteToHexTxt(R));
                    }
                    SA1 = R[19]; DA1 = R[23];
                    OutTime = false;
                }
                byte[] TD = HEAD(2, 10 + CMD.Length);
                byte[] FH = new byte[] { 0x80, 0x00, 0x02, 0x00, DA1, 0x00, 0x00, SA1, 0x00, 0x00 };
                FH.CopyTo(TD, 16);
                CMD.CopyTo(TD, 26);
                socket.Send(TD);
                byte[] RD = RECV();
                // Any FINS/TCP command but 2 (FINS frame) is an error from the PLC, which then
                // closes the connection.
                if (RD[11] != 0x02)
                {
                    throw new Exception("FINS/TCP: " + new REG().ByteToHexTxt(RD));
                }
                return RD;
            }
            catch (Exception ex)
            {
                if (socket != null) { socket.Close(); }
                OutTime = true;
                COM.ErrTxt += DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + " : " + ex.Message + "\r\n";
                // The caller holds LockTXD here, so queued commands wait out this pause too.
                Thread.Sleep(2000);//通讯失败，等待2秒
            }
            return null;
        }
        /// <summary>
        /// A FINS/TCP header ("FINS", length, command, error code 0) followed by len zero bytes;
        /// the length field counts the 8 bytes of command and error code plus len.
        /// </summary>
        byte[] HEAD(int cmd, int len)
        {
            byte[] TD = new byte[16 + len];
            new byte[] { 0x46, 0x49, 0x4E, 0x53 }.CopyTo(TD, 0);
            TD[6] = (byte)((8 + len) >> 8); TD[7] = (byte)(8 + len);
            TD[11] = (byte)cmd;
            return TD;
        }
        /// <summary>
        /// Receives one FINS/TCP frame: the 8-byte "FINS" and length, then as many bytes as the
        /// length says.
        /// </summary>
        byte[] RECV()
        {
            byte[] H = new byte[8];
            READ(H, 0);
            byte[] R = new byte[8 + ((H[4] << 24) + (H[5] << 16) + (H[6] << 8) + H[7])];
            H.CopyTo(R, 0);
            READ(R, 8);
            return R;
        }
        void READ(byte[] B, int n)
        {
            while (n < B.Length)
            {
                int Rxd = socket.Receive(B, n, B.Length - n, SocketFlags.None);
                if (Rxd == 0)
                {
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
                n += Rxd;
            }
        }

        private object LockTXD = new object();
        private object LockRXD = new object();
        /// <summary>
        /// A FINS/TCP frame reply (command 2) is read from byte 26, after the 16-byte FINS/TCP
        /// header and the 10-byte FINS header. Anything else gives "".
        /// </summary>
        public string RXD(COM C, byte[] RxData)
        {
            lock (LockRXD)
            {
                if (RxData != null && RxData.Length >= 30 && RxData[11] == 0x02)
                {
                    return FINS_RXD(RxData, 26);
                }
                return "";
            }
        }
    }
}
