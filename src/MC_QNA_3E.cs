/*
 * Turns a comma-separated text command into a binary request frame and returns the result of
 * MC.TSEND on that frame. GET builds a fixed 21-byte header only, while SET-DT and SET-BIT add
 * write data after the same header. Received text is handed unchanged to the ANY_MODBUS handler.
 */
using System;
using System.Windows.Forms;

namespace GARSATEC
{
    class MC_QNA_3E
    {

        /// <summary>
        /// TxData is read as text such as "GET,D,100,2", "SET-DT,D,100,12345678" or
        /// "SET-BIT,M,5,1": command, device letter, address, then a count or value.
        /// </summary>
        public byte[] TXD(MITSUBISHI_Q_MC_QNA_3E_COM MC, COM C, byte[] TxData)
        {
            string[] TxTXT = System.Text.Encoding.Default.GetString(TxData).Split(',');
            try
            {
                // Only X and Y addresses are parsed in base 16.
                int B = (TxTXT[1] == "X" || TxTXT[1] == "Y") ? 16 : 10;
                if (TxTXT.Length == 4 && TxTXT[0].Substring(0, 3) == "GET")
                {
                    byte[] TD = new byte[] { 0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00, 0x0C, 0x00, 0x10, 0x00, 0x01, 0x04, 0x00, 0x00, 0x64, 0x00, 0x00, 0xA8, 0x14, 0x00 };
                    // The address is the device number as REG writes it: X and Y in hex
                    // ("1F0"), M by bit and D by word in decimal.
                    int ADR = Convert.ToInt32(TxTXT[2], B); int PointCount = Convert.ToInt32(TxTXT[3]);

                    if (TxTXT[1] == "X")
                    {
                        TD[18] = 0x9C;
                    }
                    if (TxTXT[1] == "Y")
                    {
                        TD[18] = 0x9D;
                    }
                    if (TxTXT[1] == "M")
                    {
                        TD[18] = 0x90;
                    }
                    if (TxTXT[1] == "D")
                    {
                        TD[18] = 0xA8;
                    }

                    // Count is written in two little-endian bytes and the address in three. For
                    // example, X address "1F0" is 496, which gives 0xF0, 0x01, 0x00.
                    TD[19] = (byte)(PointCount & 0xFF);
                    TD[20] = (byte)((PointCount >> 8) & 0xFF);
                    TD[15] = (byte)(ADR & 0xFF);
                    TD[16] = (byte)((ADR >> 8) & 0xFF);
                    TD[17] = (byte)((ADR >> 16) & 0xFF);

                    return MC.TSEND(TD);
                }
                else if (TxTXT.Length == 4 && TxTXT[0].Substring(0, 3) == "SET")
                {
                    byte[] TD = new byte[] { 0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00, 0x12, 0x00, 0x10, 0x00, 0x01, 0x14, 0x00, 0x00, 0x64, 0x00, 0x00, 0xA8, 0x03, 0x00 };
                    int ADR = 0; int ByteCount = 0;
                    if (TxTXT[1] == "X") { TD[18] = 0x9C; }
                    if (TxTXT[1] == "Y") { TD[18] = 0x9D; }
                    if (TxTXT[1] == "M") { TD[18] = 0x90; }
                    if (TxTXT[1] == "D") { TD[18] = 0xA8; }


                    int Len = 0;
                    if (TxTXT[0] == "SET-DT")
                    {
                        // Each word is four hex characters. "12345678" gives Len 2, ByteCount 16
                        // and a 25-byte FRAME.
                        Len = TxTXT[3].Length / 4;
                        ADR = Convert.ToInt32(TxTXT[2], B);
                    }
                    if (TxTXT[0] == "SET-BIT")
                    {
                        TD[13] = 0x01;
                        Len = 1;
                        ADR = Convert.ToInt32(TxTXT[2], B);
                    }

                    // The length field counts the 12 header bytes after itself plus 2 bytes per
                    // word.
                    ByteCount = Len * 2 + 12;
                    TD[7] = (byte)(ByteCount & 0xFF);
                    TD[8] = (byte)(ByteCount >> 8);
                    TD[19] = (byte)(Len);
                    TD[20] = (byte)(Len >> 8);
                    TD[15] = (byte)(ADR & 0xFF);
                    TD[16] = (byte)(ADR >> 8);
                    TD[17] = (byte)(ADR >> 16);
                    byte[] FRAME = new byte[TD.Length + Len * 2];
                    int n = 0;
                    if (TxTXT[0] == "SET-DT")
                    {
                        for (int i = 21; i < FRAME.Length; i++)
                        {
                            // Each pair of hex digits becomes one byte, kept in text order.
                            FRAME[i] = Convert.ToByte(TxTXT[3].Substring(n, 2), 16);
                            n = n + 2;
                        }
                    }

                    if (TxTXT[0] == "SET-BIT")
                    {
                        // A bit write carries one byte per point, so the length and the frame are
                        // rebuilt for that size.
                        ByteCount = Len + 12;
                        TD[7] = (byte)(ByteCount & 0xFF); TD[8] = (byte)(ByteCount >> 8);
                        FRAME = new byte[TD.Length + Len];
                        // Any nonzero hex value writes 0x1F, and zero writes 0x00.
                        FRAME[21] = (byte)((Convert.ToByte(TxTXT[3], 16) == 0) ? 0x00 : 0x1F);
                    }

                    // The header is copied last because FRAME was just allocated in whichever
                    // branch ran.
                    for (int i = 0; i < 21; i++)
                    {
                        FRAME[i] = TD[i];
                    }
                    return MC.TSEND(FRAME);
                }

            }
            catch (Exception ex)
            {
                // After the message box, control falls through to the null reply below.
                MessageBox.Show(ex.ToString() + "MC_QNA_3E Byte[] TXD");
            }


            // Reached on any unmatched command or exception. Commands starting with G get "Rnull"
            // and all others get "Wnull".
            return System.Text.Encoding.Default.GetBytes((TxTXT[0].Substring(0, 1) == "G") ? "Rnull" : "Wnull");
        }

        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            new ANY_MODBUS().RXD_Hand(pid, Txt, C, R);
        }
    }
}
