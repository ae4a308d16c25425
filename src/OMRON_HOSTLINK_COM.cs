using System;
using System.Text;

// The tests check the serial frames, which Mono cannot send here, on this internal class.

namespace GARSATEC
{
    /// <summary>
    /// 欧姆龙 Host Link 串口通讯。The internal commands go out as FINS commands in Host Link
    /// frames (header FA), which reach CIO, W and DM alike:
    /// "@" unit "FA" wait "0" ICF DA2 SA2 SID "00000000" FINS command as hex, FCS, "*\r".
    /// The unit number is COM.SN (COMSN, the third field of the channel), two decimal digits.
    /// </summary>
    class OMRON_HOSTLINK_COM
    {
        private int PID;
        public OMRON_HOSTLINK_COM(int pid, COM C)
        {
            PID = pid;
        }
        /// <summary>
        /// The FCS is the XOR of every character from "@" to the end of the text, as two hex
        /// digits.
        /// </summary>
        public static string FCS(string T)
        {
            int F = 0;
            foreach (char c in T)
            {
                F ^= c;
            }
            return F.ToString("X2");
        }
        /// <summary>
        /// "GET-DT,D,100,2" at unit 0 gives "@00FA0000000000101820064000002" plus FCS "*\r"; a
        /// command OMRON_FINS_TCP_COM.FINS_CMD cannot build gives null.
        /// </summary>
        public byte[] FRAME(string[] TxTXT)
        {
            byte[] CMD = OMRON_FINS_TCP_COM.FINS_CMD(TxTXT);
            if (CMD == null)
            {
                return null;
            }
            string T = "@" + COM.SN[PID].ToString("00") + "FA0" + "00000000" + new REG().ByteToHexTxt(CMD);
            return Encoding.ASCII.GetBytes(T + FCS(T) + "*\r");
        }
        /// <summary>
        /// Writes the frame to the serial port and returns "COM_SEND_OK"; the reply comes back
        /// through RXD. A command that gives no frame returns "Rnull" or "Wnull", so COM drops it.
        /// </summary>
        public byte[] TXD(COM C, byte[] TxData)
        {
            lock (LockTXD)
            {
                string[] TxTXT = Encoding.Default.GetString(TxData).Split(',');
                try
                {
                    byte[] TD = FRAME(TxTXT);
                    if (TD != null)
                    {
                        if (C.PortIsOpen == false)
                        {
                            return null;
                        }
                        C.serialPort.Write(TD, 0, TD.Length);
                        return Encoding.Default.GetBytes("COM_SEND_OK");
                    }
                }
                catch (Exception ex)
                {
                    new PClass().WErrTxt("OMRON_HOSTLINK TXD:" + ex.ToString());
                }
                return Encoding.Default.GetBytes((TxTXT[0].Substring(0, 1) == "G") ? "Rnull" : "Wnull");
            }
        }

        private object LockTXD = new object();
        private object LockRXD = new object();
        /// <summary>
        /// The serial port hands over pieces; they are kept until "\r" arrives.
        /// </summary>
        string RBUF = "";
        /// <summary>
        /// A whole reply "@" unit "FA" end code "00", ICF DA2 SA2 SID (8 characters), then from
        /// character 15 the FINS command code, end code and data as hex, FCS, "*\r", becomes the
        /// internal reply text through OMRON_FINS_TCP_COM.FINS_RXD. A part of a reply gives "";
        /// so does a wrong FCS or a Host Link end code other than "00", and COM sends the request
        /// again after its timeout.
        /// </summary>
        public string RXD(COM C, byte[] RxData)
        {
            lock (LockRXD)
            {
                RBUF += Encoding.ASCII.GetString(RxData);
                if (RBUF.EndsWith("\r") == false)
                {
                    return "";
                }
                string T = RBUF;
                RBUF = "";
                try
                {
                    if (T.Length >= 27 && T.Substring(0, 1) == "@" && T.Substring(3, 4) == "FA00" && T.Substring(T.Length - 2, 2) == "*\r" && FCS(T.Substring(0, T.Length - 4)) == T.Substring(T.Length - 4, 2))
                    {
                        byte[] R = new byte[(T.Length - 19) / 2];
                        for (int i = 0; i < R.Length; i++)
                        {
                            R[i] = Convert.ToByte(T.Substring(15 + i * 2, 2), 16);
                        }
                        return OMRON_FINS_TCP_COM.FINS_RXD(R, 0);
                    }
                }
                catch (Exception)
                {
                }
                new PClass().WErrTxt("OMRON_HOSTLINK RXD:" + T);
                return "";
            }
        }
    }
}
