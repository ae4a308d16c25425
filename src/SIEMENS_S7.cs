using System;
using System.Text;

namespace GARSATEC
{
    /// <summary>
    /// 西门子 S7comm 地址层（SIEMENS 是 S7-200 Modbus，不是这个）。地址 I、Q、M、V 加字节号，
    /// DB 写成 "DB1.10"，位再加 ".位"（"M10.3"、"DB1.10.3"）。字按高字节在前存放，与 REG 一致。
    /// 命令经 DCON 排队，由 SIEMENS_S7_COM 发出。
    /// </summary>
    class SIEMENS_S7
    {
        /// <summary>
        /// "DB1.10.3" 给 {"DB", "1.", "10", "3"}，"M10" 给 {"M", "", "10", ""}；别的区给 null。
        /// 命令里的地址是 [0] + "," + [1] + 字节号，REG 里的地址是 [0] + [1] + 字节号。
        /// </summary>
        private string[] AREA(string ADDR)
        {
            // ADDR needs at least two characters. A one-character address throws here, and every
            // caller catches and logs that.
            string A = ADDR.Substring(0, 2) == "DB" ? "DB" : ADDR.Substring(0, 1);
            if (A != "DB" && A != "I" && A != "Q" && A != "M" && A != "V") return null;
            string[] AD = ADDR.Substring(A.Length).Split('.');
            string DB = "";
            int N = 0;
            if (A == "DB")
            {
                // For DB, the first dot part is the block number and keeps its dot, so the byte
                // number moves to AD[1].
                DB = AD[0] + ".";
                N = 1;
            }
            // A missing bit part gives "", which callers treat as a byte or word address.
            return new string[] { A, DB, AD[N], AD.Length > N + 1 ? AD[N + 1] : "" };
        }

        /// <summary>
        /// 位（带 .位）：置位、复位、瞬动直接写位，反转先读那个字节（"BF"）。字：字加减、双字加减先读 2 或 4
        /// 字节再写回（"D+"、"DD+"…），字写入、双字写入、多字写入经 REG，字符串写入按字节写。
        /// </summary>
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                string[] A = AREA(ADDR);
                if (A == null) return;
                string CMD = A[0] + "," + A[1] + A[2];
                // A bit address accepts only the bit modes. Any other MOD does nothing and
                // returns.
                if (A[3] != "")
                {
                    string BIT = "SET-BIT," + CMD + "." + A[3];
                    if (MOD == "瞬动")
                    {
                        // Queues 1 and then 0 as two separate writes, giving a pulse. REG is not
                        // updated.
                        DCON.SLADD(pid, BIT + ",1", "PT", "", "");
                        DCON.SLADD(pid, BIT + ",0", "PT", "", "");
                    }
                    if (MOD == "置位")
                    {
                        DCON.SLADD(pid, BIT + ",1", "PT", "", "");
                        // REG is updated right away, so local state follows without waiting for a
                        // read.
                        REG.SET_BIT(pid, ADDR, 1);
                    }
                    if (MOD == "复位")
                    {
                        DCON.SLADD(pid, BIT + ",0", "PT", "", "");
                        REG.SET_BIT(pid, ADDR, 0);
                    }
                    if (MOD == "反转")
                    {
                        // The bit value is left open. The queued one-byte read supplies the byte
                        // it depends on.
                        DCON.SLADD(pid, BIT + ",?", "BF", "GET-DT," + CMD + ",1", "");
                    }
                    return;
                }
                if ((MOD == "字加") || (MOD == "字减"))
                {
                    // The four hex placeholder digits match the 2-byte read that comes first.
                    DCON.SLADD(pid, "SET-DT," + CMD + ",????", (MOD == "字加") ? "D+" : "D-", "GET-DT," + CMD + ",2", VSTR);
                }
                if ((MOD == "双字加") || (MOD == "双字减"))
                {
                    // The eight hex placeholder digits match the 4-byte read.
                    DCON.SLADD(pid, "SET-DT," + CMD + ",????????", (MOD == "双字加") ? "DD+" : "DD-", "GET-DT," + CMD + ",4", VSTR);
                }
                if (MOD == "字写入")
                {
                    // Only the low 16 bits are kept: -1 writes 0xFFFF and 70000 writes 0x1170.
                    // Non-numeric text throws and is logged.
                    REG.SEND_WDs(pid, ADDR, new UInt16[] { (UInt16)((UInt32)Convert.ToInt32(VSTR) & 0xffff) });
                }
                if (MOD == "双字写入")
                {
                    // A negative or non-numeric value throws and is logged, and nothing is sent.
                    REG.SEND_DWord(pid, ADDR, Convert.ToUInt32(VSTR));
                }
                if (MOD == "多字写入")
                {
                    String[] SS = VSTR.Split(',');
                    UInt16[] TD = new UInt16[SS.Length];
                    for (int I = 0; I < SS.Length; I++)
                    {
                        // Each entry must be 0..65535. A bad entry throws before any word is sent.
                        TD[I] = Convert.ToUInt16(SS[I]);
                    }
                    REG.SEND_WDs(pid, ADDR, TD);
                }
                if (MOD == "字符串写入")
                {
                    // Bytes come from Encoding.Default, so a character may take more than one
                    // byte. No padding is added here.
                    SEND_WBs(pid, ADDR, Encoding.Default.GetBytes(VSTR));
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS_S7 Send_Control");
            }
        }

        public void SEND_WBit(int pid, string ADDR, ushort VAL)
        {
            try
            {
                string[] A = AREA(ADDR);
                // Only bit addresses are written. A byte address does nothing.
                if (A == null || A[3] == "") return;
                // Any nonzero VAL writes 1.
                DCON.SLADD(pid, "SET-BIT," + A[0] + "," + A[1] + A[2] + "." + A[3] + "," + ((VAL == 0) ? "0" : "1"), "PT", "", "");
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS_S7 SEND_WBit");
            }
        }

        /// <summary>
        /// 每个字高字节在前，成为两个字节，经 SEND_WBs 写出：0x1234 在 M10 写 M10=0x12、M11=0x34。
        /// </summary>
        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            byte[] B = new byte[VAL.Length * 2];
            for (int I = 0; I < VAL.Length; I++)
            {
                B[I * 2] = (byte)(VAL[I] >> 8);
                B[I * 2 + 1] = (byte)VAL[I];
            }
            SEND_WBs(pid, ADDR, B);
        }

        /// <summary>
        /// 先写本地 REG，再按每次最多 32 字节排队写出，地址按字节前进。空 VAL 什么也不发。
        /// </summary>
        public void SEND_WBs(int pid, string ADDR, byte[] VAL)
        {
            try
            {
                string[] A = AREA(ADDR);
                if (A == null) return;
                // REG is set before the writes are queued, so local reads show the new bytes even
                // if sending fails later.
                REG.SET_BYTEs(pid, ADDR, VAL);
                for (int I = 0; I < VAL.Length; I += 32)
                {
                    // Each chunk starts at base byte plus I. For example, 70 bytes to M10 go out
                    // as M10 (32 bytes), M42 (32) and M74 (6).
                    String CMD = "SET-DT," + A[0] + "," + A[1] + (Convert.ToInt32(A[2]) + I).ToString() + ",";
                    for (int M = I; M < VAL.Length && M < I + 32; M++)
                    {
                        CMD += VAL[M].ToString("X2");
                    }
                    DCON.SLADD(pid, CMD, "WDTs", "", "");
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS_S7 SEND_WBs");
            }
        }

        /// <summary>
        /// 读 len 个字（2*len 字节），每次最多 32 字节。
        /// </summary>
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            try
            {
                string[] A = AREA(ADDR);
                if (A == null) return;
                // For example, 20 words is 40 bytes, read as 32 bytes at +0 and 8 bytes at +32. A
                // len of 0 or less queues nothing.
                for (int I = 0; I < len * 2; I += 32)
                {
                    DCON.SLADD(pid, "", "RDTs", "GET-DT," + A[0] + "," + A[1] + (Convert.ToInt32(A[2]) + I).ToString() + "," + Math.Min(32, len * 2 - I).ToString(), "");
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS_S7 SEND_RDs");
            }
        }

        /// <summary>
        /// 读回复（"RDTs"）的每两位十六进制是一个字节，从命令的地址起逐字节存进 REG。
        /// 例如 R 为 "GET-DT,DB,1.10,2"、Txt 为 "%01$RD1234**\r" 时 DB1.10=0x12、DB1.11=0x34。
        /// </summary>
        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            try
            {
                if (C == "RDTs")
                {
                    String[] CMDS = R.Split(',');
                    if (CMDS[0] == "GET-DT")
                    {
                        // Drops the 6-character "%01$RD" prefix and the 3-character "**\r" tail. A
                        // rejected reply "%01$RD**\r" leaves no bytes, and anything shorter
                        // throws.
                        String RM = Txt.Substring(6, Txt.Length - 9);
                        String[] AD = CMDS[2].Split('.');
                        // Rebuilds the REG form of the address: "DB" + block + "." for DB,
                        // otherwise the area letter. The byte number is the last dot part.
                        String H = (CMDS[1] == "DB") ? "DB" + AD[0] + "." : CMDS[1];
                        byte[] B = new byte[RM.Length / 2];
                        for (int II = 0; II < B.Length; II++)
                        {
                            B[II] = Convert.ToByte(RM.Substring(II * 2, 2), 16);
                        }
                        REG.SET_BYTEs(pid, H + AD[AD.Length - 1], B);
                    }
                }
            }
            catch (Exception)
            {
                (new PClass()).WErrTxt("SIEMENS_S7 RXD_Hand");
            }
        }
    }
}
