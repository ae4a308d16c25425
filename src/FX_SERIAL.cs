using System;

namespace GARSATEC
{
    /// <summary>
    /// Frames of the FX programming port: STX, command, ASCII hex fields, ETX and a two-digit sum
    /// of the bytes from the command to ETX. Addresses are those MITSUBISHI_FX sends: X and Y in
    /// octal, M by bit and D by word in decimal. RetFlag is false, and the frame null, for other
    /// devices.
    /// </summary>
    class FX_SERIAL
    {
        /// <summary>
        /// Command 0 reads LEN words (LEN * 2 bytes) from the byte address: X from 0080H, Y from
        /// 00A0H and M from 0100H, eight points a byte; D from 1000H, two bytes a register.
        /// "D", "100", 1 gives STX "0" "10C8" "02" ETX "71".
        /// </summary>
        public byte[] R_DT(string DTYPE, string ADDR, int LEN, out bool RetFlag)
        {
            int A = BYTEADDR(DTYPE, ADDR);
            RetFlag = A > -1;
            if (!RetFlag)
                return null;
            return FRAME("0" + A.ToString("X4") + (LEN * 2).ToString("X2"));
        }

        /// <summary>
        /// Command 1 writes the bytes of HEX, two hex digits each and in that order, from the byte
        /// address R_DT uses.
        /// </summary>
        public byte[] S_DT(string DTYPE, string ADDR, string HEX, out bool RetFlag)
        {
            int A = BYTEADDR(DTYPE, ADDR);
            RetFlag = A > -1;
            if (!RetFlag)
                return null;
            return FRAME("1" + A.ToString("X4") + (HEX.Length / 2).ToString("X2") + HEX);
        }

        /// <summary>
        /// Command 7 (VAL not 0) forces one point on, 8 forces it off. The point address, X from
        /// 0400H, Y from 0500H and M from 0800H, goes low byte first: "Y", "13", 1 gives STX "7"
        /// "0B05" ETX.
        /// </summary>
        public byte[] SR_BIT(string DTYPE, string ADDR, uint VAL, out bool RetFlag)
        {
            int A = -1;
            if (DTYPE == "X") A = 0x0400 + Convert.ToInt32(ADDR, 8);
            if (DTYPE == "Y") A = 0x0500 + Convert.ToInt32(ADDR, 8);
            if (DTYPE == "M") A = 0x0800 + Convert.ToInt32(ADDR);
            RetFlag = A > -1;
            if (!RetFlag)
                return null;
            string H = A.ToString("X4");
            return FRAME((VAL == 0 ? "8" : "7") + H.Substring(2, 2) + H.Substring(0, 2));
        }

        int BYTEADDR(string DTYPE, string ADDR)
        {
            if (DTYPE == "X") return 0x0080 + Convert.ToInt32(ADDR, 8) / 8;
            if (DTYPE == "Y") return 0x00A0 + Convert.ToInt32(ADDR, 8) / 8;
            if (DTYPE == "M") return 0x0100 + Convert.ToInt32(ADDR) / 8;
            if (DTYPE == "D") return 0x1000 + Convert.ToInt32(ADDR) * 2;
            return -1;
        }

        byte[] FRAME(string TXT)
        {
            byte[] F = new byte[TXT.Length + 4];
            int SUM = 0;
            F[0] = 0x02;
            for (int i = 0; i < TXT.Length; i++)
            {
                F[i + 1] = (byte)TXT[i];
                SUM += F[i + 1];
            }
            F[TXT.Length + 1] = 0x03;
            SUM += 0x03;
            string S = (SUM & 0xFF).ToString("X2");
            F[TXT.Length + 2] = (byte)S[0];
            F[TXT.Length + 3] = (byte)S[1];
            return F;
        }
    }
}
