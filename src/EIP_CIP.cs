using System;
using System.Collections.Generic;
using System.Text;

namespace GARSATEC
{
    /// <summary>
    /// EtherNet/IP CIP 标签读写：拼 Read Tag (0x4C) / Write Tag (0x4D) 请求，写入经 PControl.ECIP[pid] 的会话发出。
    /// 标签地址如 "Total"、"Count[2]"、"Prog.Tag"；写入时数据类型取自 CIPs 缓存，缓存中没有就先读一次标签。
    /// </summary>
    class EIP_CIP
    {
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            try
            {
                // Momentary is two separate writes, 1 then 0, with no delay between them.
                if (MOD == "瞬动") { CIPs.SET_BIT(pid, ADDR, 1); CIPs.SET_BIT(pid, ADDR, 0); }
                if (MOD == "置位") { CIPs.SET_BIT(pid, ADDR, 1); }
                if (MOD == "复位") { CIPs.SET_BIT(pid, ADDR, 0); }
                // Toggle writes 0 when GET_BIT is nonzero and 1 otherwise.
                if (MOD == "反转") { CIPs.SET_BIT(pid, ADDR, (ushort)(CIPs.GET_BIT(pid, ADDR) != 0 ? 0 : 1)); }
                // The sum is truncated to 16 bits: 65535 + 1 writes 0.
                if (MOD == "字加") { CIPs.SET_WORD(pid, ADDR, (ushort)(CIPs.GET_WORD(pid, ADDR) + Convert.ToInt32(VSTR))); }
                // Subtraction wraps the same way: 0 - 1 writes 65535.
                if (MOD == "字减") { CIPs.SET_WORD(pid, ADDR, (ushort)(CIPs.GET_WORD(pid, ADDR) - Convert.ToInt32(VSTR))); }
                if (MOD == "双字加") { CIPs.SET_DWORD(pid, ADDR, (uint)(CIPs.GET_DWORD(pid, ADDR) + Convert.ToInt64(VSTR))); }
                if (MOD == "双字减") { CIPs.SET_DWORD(pid, ADDR, (uint)(CIPs.GET_DWORD(pid, ADDR) - Convert.ToInt64(VSTR))); }
                if (MOD == "字写入") { CIPs.SET_WORD(pid, ADDR, (ushort)Convert.ToInt32(VSTR)); }
                if (MOD == "双字写入") { CIPs.SET_DWORD(pid, ADDR, (uint)Convert.ToInt64(VSTR)); }
                if (MOD == "多字写入")
                {
                    string[] STRs = VSTR.Split(',');
                    ushort[] Ws = new ushort[STRs.Length];
                    for (int i = 0; i < STRs.Length; i++)
                    {
                        // An item outside 0-65535 throws, and then none of the words are written.
                        Ws[i] = Convert.ToUInt16(STRs[i]);
                    }
                    CIPs.SET_WORDs(pid, ADDR, Ws);
                }
                if (MOD == "字符串写入") { CIPs.SET_STRING(pid, ADDR, VSTR); }
            }
            catch (Exception e) { new PClass().WErrTxt("EIP_CIP Send_Control " + ADDR); }
        }

        public void SendValue(int pid, string ADDR, string AType, string[] val)
        {
            try
            {
                // 有符号类型也收无符号文本（保持位型），F32 收小数文本
                string v = val[0];
                // Any nonzero number writes 1.
                if (AType.ToUpper() == "BIT") { CIPs.SET_BIT(pid, ADDR, (ushort)(Convert.ToUInt16(v) != 0 ? 1 : 0)); }
                // "-1" parses as short and is written as 65535. Text above 32767 falls through to
                // the unsigned parse.
                if (AType == "INT16" || AType == "UINT16") { CIPs.SET_WORD(pid, ADDR, short.TryParse(v, out short s) ? (ushort)s : Convert.ToUInt16(v)); }
                if (AType == "INT32" || AType == "UINT32") { CIPs.SET_DWORD(pid, ADDR, int.TryParse(v, out int i) ? (uint)i : Convert.ToUInt32(v)); }
                if (AType == "INT64" || AType == "UINT64") { CIPs.SET_LWORD(pid, ADDR, long.TryParse(v, out long l) ? (ulong)l : Convert.ToUInt64(v)); }
                if (AType == "F32") { CIPs.SET_F32(pid, ADDR, Convert.ToSingle(v)); }
                if (AType.ToUpper() == "STRING") { CIPs.SET_STRING(pid, ADDR, v); }
            }
            catch (Exception e) { new PClass().WErrTxt("EIP_CIP SendValue " + ADDR); }
        }

        //标签路径：符号段 91 长度 名称[补0]，下标为元素段 28/29/2A
        public byte[] PATH(string ADDR)
        {
            List<byte> P = new List<byte>();
            // Each dot-separated part becomes its own symbolic segment; "Prog.Tag" gives two.
            foreach (string T in ADDR.Split('.'))
            {
                string A; int N;
                // When GET_ADDR returns true, A is used as the segment name and N as the element
                // index.
                bool E = new CIPs().GET_ADDR(0, T, out A, out N);
                byte[] NA = Encoding.ASCII.GetBytes(E ? A : T);
                P.Add(0x91); P.Add((byte)NA.Length); P.AddRange(NA);
                // Segments are padded to whole words. For example, "Total" (5 bytes) becomes 91 05
                // "Total" 00, which is 8 bytes.
                if (NA.Length % 2 == 1) P.Add(0);
                // The smallest element segment that holds N is used: 8-bit below 256, 16-bit below
                // 65536, otherwise 32-bit.
                if (E && N < 0x100) { P.Add(0x28); P.Add((byte)N); }
                else if (E && N < 0x10000) { P.AddRange(new byte[] { 0x29, 0, (byte)N, (byte)(N >> 8) }); }
                else if (E) { P.AddRange(new byte[] { 0x2A, 0, (byte)N, (byte)(N >> 8), (byte)(N >> 16), (byte)(N >> 24) }); }
            }
            return P.ToArray();
        }

        public byte[] READ_TAG(string ADDR, ushort LEN)
        {
            byte[] P = PATH(ADDR);
            // Path size is given in 16-bit words. PATH always returns an even length, so the
            // division is exact.
            List<byte> R = new List<byte> { 0x4C, (byte)(P.Length / 2) };
            R.AddRange(P);
            R.Add((byte)LEN); R.Add((byte)(LEN >> 8));
            return R.ToArray();
        }

        /// <summary>
        /// 把 VAL 按标签的数据类型写入（每个值取该类型的字节数，低字节在前）；SHORT_STRING (DA) 标签写 STR。
        /// PLC 回复非 0 状态时抛出。
        /// </summary>
        public void WRITE(int pid, string ADDR, ulong[] VAL, string STR)
        {
            ushort TY = TYPE(pid, ADDR);
            List<byte> D = new List<byte>();
            if (TY == 0xDA)
            {
                // The first byte is the byte count of the text in the system ANSI code page.
                byte[] B = Encoding.Default.GetBytes(STR);
                D.Add((byte)B.Length);
                D.AddRange(B);
            }
            else
            {
                // Bytes per element come from the type code; any code not listed here takes 4.
                int n = (TY == 0xC1 || TY == 0xC2 || TY == 0xC6) ? 1 : (TY == 0xC3 || TY == 0xC7) ? 2 : (TY == 0xC5 || TY == 0xC9 || TY == 0xCB) ? 8 : 4;
                foreach (ulong V in VAL)
                {
                    // Little-endian, dropping higher bits. For example, V=0x1234 with n=2 gives 34
                    // 12.
                    for (int i = 0; i < n; i++) D.Add((byte)(V >> (8 * i)));
                }
            }
            byte[] P = PATH(ADDR);
            List<byte> R = new List<byte> { 0x4D, (byte)(P.Length / 2) };
            R.AddRange(P);
            // A string write always counts as one element.
            int C = TY == 0xDA ? 1 : VAL.Length;
            R.AddRange(new byte[] { (byte)TY, (byte)(TY >> 8), (byte)C, (byte)(C >> 8) });
            R.AddRange(D);
            byte[] RE = PControl.ECIP[pid].SEND(R.ToArray());
            // A successful reply has service 0xCD (0x4D with the reply bit set) and general status
            // 0.
            if (RE[0] != 0xCD || RE[2] != 0) throw new Exception("Write Tag " + ADDR + " status " + RE[2].ToString("X"));
        }

        //数据类型：先查 CIPs 缓存（"TAG[n]" 查 "TAG"），没有就读一次标签
        ushort TYPE(int pid, string ADDR)
        {
            string A; int N;
            // B is the base name, so "TAG[n]" also finds a type cached under "TAG".
            string B = new CIPs().GET_ADDR(pid, ADDR, out A, out N) ? A : ADDR;
            if (CIPs.DAT.Count > pid)
            {
                List<string[]> D = CIPs.DAT[pid];
                for (int i = 0; i < D.Count; i++)
                {
                    // Entries whose type column is still empty are skipped.
                    if ((D[i][1] == ADDR || D[i][1] == B) && D[i][0] != "") return Convert.ToUInt16(D[i][0], 16);
                }
            }
            // If nothing is cached, one element is read just to learn the type, which costs an
            // extra round trip.
            byte[] R = PControl.ECIP[pid].SEND(READ_TAG(ADDR, 1));
            int p = 4 + R[3] * 2;
            if (R[0] != 0xCC || R[2] != 0) throw new Exception("Read Tag " + ADDR + " status " + R[2].ToString("X"));
            return (ushort)(R[p] + (R[p + 1] << 8));
        }
    }
}
