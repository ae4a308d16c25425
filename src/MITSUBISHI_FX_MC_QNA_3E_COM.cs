using System;

namespace GARSATEC
{
    /// <summary>
    /// Transport of MITSUBISHI_FX_MC_QNA_3E_TCP, MITSUBISHI_FX_MC_QNA_1E_TCP and
    /// MITSUBISHI_FX_SERIAL; MITSUBISHI_FX builds the frames. TCP sends and 3E replies go through
    /// MITSUBISHI_Q_MC_QNA_3E_COM; 1E and programming-port replies are turned into the reply text
    /// here.
    /// </summary>
    class MITSUBISHI_FX_MC_QNA_3E_COM
    {
        private MITSUBISHI_Q_MC_QNA_3E_COM MC;
        private object LockTXD = new object();
        private object LockRXD = new object();
        /// <summary>
        /// Sum-check characters still to skip after a programming-port ETX.
        /// </summary>
        private int SUM = 0;

        public MITSUBISHI_FX_MC_QNA_3E_COM(int pid, COM C)
        {
            MC = new MITSUBISHI_Q_MC_QNA_3E_COM(pid, C);
        }

        public byte[] TXD(COM C, byte[] TxData)
        {
            lock (LockTXD)
            {
                return new MITSUBISHI_FX().TXD(this, C, TxData);
            }
        }

        public byte[] TSEND(byte[] WDT)
        {
            return MC.TSEND(WDT);
        }

        /// <summary>
        /// 3E replies go to MITSUBISHI_Q_MC_QNA_3E_COM.RXD. A 1E reply with subheader 0x80 (bit
        /// read) or 0x81 (word read) gives "%01$RD" with each word low byte first, 0x82 or 0x83
        /// (write) gives "%01$WD**\r", and a complete code other than 0 gives "". A
        /// programming-port reply may come in pieces: STX opens "%01$RD", ETX closes it with
        /// "**\r" and its two sum-check characters are dropped, ACK gives "%01$WD**\r" and NAK
        /// nothing, so the request goes out again after the timeout. COM.ReadData joins the pieces.
        /// </summary>
        public string RXD(COM C, byte[] RxData)
        {
            if (C.ComType[0].IndexOf("3E") > -1)
            {
                return MC.RXD(C, RxData);
            }
            lock (LockRXD)
            {
                string RxTXT = "";
                try
                {
                    if (RxData != null && C.ComType[0].IndexOf("1E") > -1)
                    {
                        if (RxData.Length >= 2 && RxData[1] == 0x00)
                        {
                            if (RxData[0] == 0x80)
                            {
                                // Two points a byte, the first in the high nibble; 16 points make a word.
                                RxTXT = "%01$RD";
                                for (int i = 2; i < RxData.Length; i += 8)
                                {
                                    int W = 0;
                                    for (int j = 0; j < 16 && i + j / 2 < RxData.Length; j++)
                                    {
                                        if ((RxData[i + j / 2] & (j % 2 == 0 ? 0x10 : 0x01)) != 0)
                                        {
                                            W |= 1 << j;
                                        }
                                    }
                                    RxTXT += (W & 0xFF).ToString("X2") + (W >> 8).ToString("X2");
                                }
                                RxTXT += "**\r";
                            }
                            if (RxData[0] == 0x81)
                            {
                                RxTXT = "%01$RD";
                                for (int i = 2; i + 1 < RxData.Length; i += 2)
                                {
                                    RxTXT += RxData[i].ToString("X2") + RxData[i + 1].ToString("X2");
                                }
                                RxTXT += "**\r";
                            }
                            if (RxData[0] == 0x82 || RxData[0] == 0x83)
                            {
                                RxTXT = "%01$WD**\r";
                            }
                        }
                    }
                    else if (RxData != null)
                    {
                        for (int i = 0; i < RxData.Length; i++)
                        {
                            if (SUM > 0)
                            {
                                SUM--;
                            }
                            else if (RxData[i] == 0x02)
                            {
                                RxTXT += "%01$RD";
                            }
                            else if (RxData[i] == 0x03)
                            {
                                RxTXT += "**\r";
                                SUM = 2;
                            }
                            else if (RxData[i] == 0x06)
                            {
                                RxTXT += "%01$WD**\r";
                            }
                            else if (RxData[i] != 0x15)
                            {
                                RxTXT += (char)RxData[i];
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    new PClass().WErrTxt("MITSUBISHI_FX_MC_QNA_3E_COM-RXD():" + ex.ToString());
                }
                return RxTXT;
            }
        }
    }
}
