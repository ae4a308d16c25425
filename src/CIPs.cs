/*
 * Keeps a per-PLC cache of raw values in DAT and decodes typed readings from it, while writes go
 * out through EIP_CIP. Every reader calls GETVAL, which answers from the cache and, when the
 * address is missing, registers it with the largest length asked for. A newly registered address
 * therefore reads as empty or zero until SETVAL stores bytes for it. SETVAL keeps bytes as
 * comma-separated hex text, which GBYTEs, GWORDs, GDWORDs and GLWORDs rebuild into little-endian
 * numbers and GSTRING and GSTRINGs read as length-prefixed strings. GETVAL and SETVAL share one
 * lock over DAT, while GBIT, the other G* readers and the SET_* writers each lock a private object
 * of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;

namespace GARSATEC
{
    class CIPs
    {
        //通用地址解析类 对同一设备 使用多重线程 安全可靠 EIP_CIP 20210926
        //20210926 保持、兼容原PLC编程的 以 every 为单位的格式 每写入一个值就按EIP网络访问一次的格式 
        //将另起一个完整版通用格式 以依存的方式 安排到原版一侧 
        //增加往每台PLC中 批量存储所有可能的变量值的储存器功能   
        //这样采用大批量访问 已经访问过的地址/值 就在CPU储存器寄存器中取出使用 
        //在储存器中没有的值 才进行访问PLC硬件取值 所以 后期要不断的对储存器刷新值

        public static List<List<string[]>> DAT = new List<List<string[]>>();
        /// <summary>
        /// DAT[pid] holds one string[4] per address: [0] type, [1] address, [2] bytes as
        /// comma-separated hex, [3] the largest element count any reader has asked for, as text.
        /// GETVAL and SETVAL both take this lock, so their lookups, inserts and updates on DAT do
        /// not interleave with each other.
        /// </summary>
        static object LockGETVAL = new object();
        //批量获得CIP地址的值 string[0] 0=地址的类型 1=数值
        public static string[] GETVAL(int pid, string ADDR, int LEN)
        {
            lock (LockGETVAL)
            {
                try
                {
                    // Grows DAT so that index pid exists; with one list present and pid 3, lists 1
                    // to 3 are added empty.
                    if (DAT.Count < pid + 1)
                    {
                        for (int i = DAT.Count; i < pid + 1; i++)
                            DAT.Add(new List<string[]>());

                    }
                    if (DAT[pid] != null && DAT[pid].Count > 0)
                    {
                        for (int i = 0; i < DAT[pid].Count; i++)
                        {
                            if (ADDR == DAT[pid][i][1])
                            {
                                // Keeps the largest length requested, so a later wider read raises
                                // [3] and a narrower one leaves it unchanged.
                                if (Convert.ToInt32(DAT[pid][i][3]) < LEN)
                                    DAT[pid][i][3] = LEN.ToString();
                                // Returns type and value only; either may still be empty if the
                                // address was registered but never filled.
                                return new string[] { DAT[pid][i][0], DAT[pid][i][2] };
                            }
                        }
                    }
                    // Unknown address: it is registered with empty type and value, and the caller
                    // gets the empty pair below, which every reader treats as no data.
                    DAT[pid].Add(new string[] { "", ADDR, "", LEN.ToString() });

                }
                catch (Exception ex)
                {
                    // Any exception is shown in a message box together with the pid, and the empty
                    // pair is returned.
                    MessageBox.Show(ex.ToString() + ":" + pid, "GETVAL");
                }
                return new string[] { "", "" };
            }

        }//Lock
        /// <summary>
        /// Stores bytes for an address, creating its entry with length 1 when absent; an empty TY
        /// keeps the type already stored.
        /// </summary>
        public static void SETVAL(int pid, string ADDR, string TY, byte[] VAL)
        {
            lock (LockGETVAL)
            {
                int iADDR = -1;
                if (DAT.Count < pid + 1)
                {
                    for (int i = DAT.Count; i < pid + 1; i++)
                        DAT.Add(new List<string[]>());
                }
                if (DAT[pid] != null && DAT[pid].Count > 0)
                {
                    for (int i = 0; i < DAT[pid].Count; i++)
                    {
                        if (ADDR == DAT[pid][i][1])
                        {
                            iADDR = i;
                            break;
                        }
                    }
                }
                if (iADDR == -1)
                {
                    DAT[pid].Add(new string[] { "", ADDR, "", "1" });
                    iADDR = DAT[pid].Count - 1;
                }
                if (TY.Length > 0) DAT[pid][iADDR][0] = TY;
                // The new value replaces the old one in BYTEs2STR form, which the readers decode
                // with Split(',') and base-16 parsing.
                DAT[pid][iADDR][2] = new CIPs().BYTEs2STR(VAL);
            }
        }//Lock



        //实时 返回与PLC存储一致的值
        public string BYTEs2STR(byte[] VAL)
        {
            // Each byte becomes unpadded hex, joined by commas: {0x0A, 0xFF, 0x05} gives "A,FF,5",
            // and an empty array gives an empty string.
            int len = VAL.Length;
            string RET = "";
            for (int i = 0; i < len; i++)
            {
                RET += VAL[i].ToString("X");
                if (i != len - 1) RET += ",";
            }
            return RET;
        }
        public string[] BYTEs2STRs(byte[] VAL)
        {
            int len = VAL.Length;
            string[] RET = new string[len];
            for (int i = 0; i < len; i++)
            {
                RET[i] = VAL[i].ToString("X");
            }
            return RET;
        }
        public byte[] STRs2BYTEs(string[] VAL)
        {
            int len = VAL.Length;
            byte[] RET = new byte[len];
            for (int i = 0; i < len; i++)
            {
                // Inverse of BYTEs2STRs: "FF" becomes 255, while an item above FF or a non-hex
                // item throws.
                RET[i] = Convert.ToByte(VAL[i], 16);
            }
            return RET;
        }
        //返回BIt型 数值 BOOL型
        public static ushort GET_BIT(int pid, string ADDR)
        {
            return GBIT(pid, ADDR);
        }
        //返回BYTE型 数值
        public static ushort GET_BYTE(int pid, string ADDR)
        {
            string A; int N;
            // An address ending in an index such as "Tag[3]" reads element 3 of "Tag"; any other
            // address is read from element 0. The WORD, DWORD and LWORD getters follow the same
            // pattern.
            if (new CIPs().GET_ADDR(pid, ADDR, out A, out N))
            {
                return CIPs.GBYTEs(pid, A, N, 1)[0];
            }
            else
                return CIPs.GBYTEs(pid, ADDR, 0, 1)[0];
        }
        //返回WORD型 数值
        public static ushort GET_WORD(int pid, string ADDR)
        {
            string A; int N;
            if (new CIPs().GET_ADDR(pid, ADDR, out A, out N))
            {
                return CIPs.GWORDs(pid, A, N, 1)[0];
            }
            else
                return CIPs.GWORDs(pid, ADDR, 0, 1)[0];
        }
        //返回DOUBLE WORD型 数值
        public static uint GET_DWORD(int pid, string ADDR)
        {
            string A; int N;
            if (new CIPs().GET_ADDR(pid, ADDR, out A, out N))
            {
                return CIPs.GDWORDs(pid, A, N, 1)[0];
            }
            else
                return CIPs.GDWORDs(pid, ADDR, 0, 1)[0];
        }
        //返回LONG WORD型 数值
        public static ulong GET_LWORD(int pid, string ADDR)
        {
            string A; int N;
            if (new CIPs().GET_ADDR(pid, ADDR, out A, out N))
            {
                return CIPs.GLWORDs(pid, A, N, 1)[0];
            }
            else
                return CIPs.GLWORDs(pid, ADDR, 0, 1)[0];
        }
        //只适用系统变量
        public bool GET_ADDR(int pid, string ADDR, out string A, out int N)
        {
            // Until parsing succeeds, the outputs hold the whole address and index 0.
            N = 0;
            A = ADDR;
            int len = ADDR.Length;
            // Only addresses longer than three characters that end in ']' are parsed, by scanning
            // back to a '[' (index 0 excluded). For "Tag[12]" the '[' is at 3, giving A = "Tag"
            // and N = 12.
            if (ADDR[len - 1] == ']' && len > 3)
            {
                for (int i = len - 2; i > 0; i--)
                {
                    if (ADDR[i] == '[')
                    {
                        string SN = ADDR.Substring(i + 1, len - 2 - i);
                        A = ADDR.Substring(0, i);
                        // If the bracket text is not an integer, the scan goes on leftward and A
                        // keeps the last prefix tried; on false the callers use the original
                        // address, not A.
                        if (int.TryParse(SN, out N))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        private static object LockGBIT = new object();
        //访问BIT值实函数
        public static ushort GBIT(int pid, string ADDR)
        {
            lock (LockGBIT)
            {
                string[] VAL = GETVAL(pid, ADDR, 1);
                // There is no data until both type and value are cached; after that only the first
                // byte counts, so "1,0" gives 1.
                if (VAL[0] != "" && VAL[1] != "")
                {
                    string[] DAT = VAL[1].Split(',');
                    ushort SH = 0;
                    for (int i = 0; i < DAT.Length; i++)
                    {
                        SH = (ushort)Convert.ToUInt64(DAT[i], 16);
                        break;
                    }
                    return SH;
                }
                return 0;
            }
        }
        private static object LockGBYTEs = new object();
        //访问收发的byte值
        public static ushort[] GBYTEs(int pid, string ADDR, int ST, int LEN)
        {
            lock (LockGBYTEs)
            {

                int SIZE = 1;
                // The result always has LEN slots, and slots past the cached data stay 0.
                ushort[] SH = new ushort[LEN];
                ushort s = 0;
                // Asks for ST + LEN elements so the cached entry's length grows to cover the whole
                // range.
                string[] VAL = GETVAL(pid, ADDR, ST + LEN);

                if (VAL[0] != "" && VAL[1] != "")
                {
                    string[] DAT = VAL[1].Split(',');
                    if (DAT.Length >= SIZE)
                    {
                        int COUNT = DAT.Length / SIZE;
                        int v = 0;
                        // Copies from element ST while data lasts: with value "1,2,3", ST 1 and
                        // LEN 4 the result is {2,3,0,0}.
                        for (int i = ST; (i < ST + LEN) && (i < COUNT); i++)
                        {
                            s = Convert.ToUInt16(DAT[i * SIZE], 16);
                            SH[v] = s;
                            v++;
                        }
                    }
                }

                return SH;
            }
        }
        private static object LockGWORDs = new object();
        //访问收发的WORD值
        public static ushort[] GWORDs(int pid, string ADDR, int ST, int LEN)
        {
            lock (LockGWORDs)
            {
                int SIZE = 2;
                ushort[] SH = new ushort[LEN];
                ushort s = 0;
                string[] VAL = GETVAL(pid, ADDR, ST + LEN);
                try
                {
                    if (VAL[0] != "" && VAL[1] != "")
                    {
                        string[] DAT = VAL[1].Split(',');
                        if (DAT.Length >= SIZE)
                        {
                            // COUNT is the number of whole elements; a trailing odd byte is ignored.
                            int COUNT = DAT.Length / SIZE;
                            int v = 0;
                            for (int i = ST; (i < ST + LEN) && (i < COUNT); i++)
                            {
                                // Little-endian: the byte at the higher index is the high byte, so
                                // "34,12" gives 0x1234, and element i starts at byte i*2.
                                s = Convert.ToUInt16(DAT[i * SIZE + 1], 16);
                                s = (ushort)((s << 8) + Convert.ToUInt16(DAT[i * SIZE], 16));
                                SH[v] = s;
                                v++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On a parse error, slots filled before it keep their values and the rest stay
                    // 0.
                    MessageBox.Show(ex.ToString() + ":" + pid, "GETVAL");
                }

                return SH;
            }
        }
        private static object LockGDWORDs = new object();
        //访问收发的DOUBLE WORD值
        public static uint[] GDWORDs(int pid, string ADDR, int ST, int LEN)
        {
            lock (LockGDWORDs)
            {
                int SIZE = 4;
                uint[] SH = new uint[LEN];
                uint s = 0;
                string[] VAL = GETVAL(pid, ADDR, ST + LEN);
                if (VAL[0] != "" && VAL[1] != "")
                {
                    string[] DAT = VAL[1].Split(',');
                    if (DAT.Length >= SIZE)
                    {
                        int COUNT = DAT.Length / SIZE;
                        int v = 0;
                        for (int i = ST; (i < ST + LEN) && (i < COUNT); i++)
                        {
                            // Built from the highest of the four bytes downward, so "78,56,34,12"
                            // gives 0x12345678.
                            s = Convert.ToUInt32(DAT[i * SIZE + 3], 16);
                            s = (s << 8) + Convert.ToUInt32(DAT[i * SIZE + 2], 16);
                            s = (s << 8) + Convert.ToUInt32(DAT[i * SIZE + 1], 16);
                            s = (s << 8) + Convert.ToUInt32(DAT[i * SIZE], 16);
                            SH[v] = s;
                            v++;
                        }
                    }
                }

                return SH;
            }
        }
        private static object LockGLWORDs = new object();
        //访问收发的LONG WORD值
        public static ulong[] GLWORDs(int pid, string ADDR, int ST, int LEN)
        {
            lock (LockGLWORDs)
            {
                int SIZE = 8;
                ulong[] SH = new ulong[LEN];
                ulong s = 0;
                string[] VAL = GETVAL(pid, ADDR, ST + LEN);
                if (VAL[0] != "" && VAL[1] != "")
                {
                    string[] DAT = VAL[1].Split(',');
                    if (DAT.Length >= SIZE)
                    {
                        int COUNT = DAT.Length / SIZE;
                        int v = 0;
                        for (int i = ST; (i < ST + LEN) && (i < COUNT); i++)
                        {
                            // Same little-endian order over eight bytes; "1,0,0,0,0,0,0,0" gives
                            // 1.
                            s = Convert.ToUInt64(DAT[i * SIZE + 7], 16);
                            s = (s << 8) + Convert.ToUInt64(DAT[i * SIZE + 6], 16);
                            s = (s << 8) + Convert.ToUInt64(DAT[i * SIZE + 5], 16);
                            s = (s << 8) + Convert.ToUInt64(DAT[i * SIZE + 4], 16);

                            s = (s << 8) + Convert.ToUInt64(DAT[i * SIZE + 3], 16);
                            s = (s << 8) + Convert.ToUInt64(DAT[i * SIZE + 2], 16);
                            s = (s << 8) + Convert.ToUInt64(DAT[i * SIZE + 1], 16);
                            s = (s << 8) + Convert.ToUInt64(DAT[i * SIZE], 16);
                            SH[v] = s;
                            v++;
                        }
                    }
                }

                return SH;
            }
        }
        private static object LockGSTRING = new object();
        //只访问第一个STRING
        public static string GSTRING(int pid, string ADDR)
        {
            lock (LockGSTRING)
            {
                //达后续多重线程使用 弃用string szStr 方式
                string[] VAL = GETVAL(pid, ADDR, 1);
                if (VAL[0] != "" && VAL[1] != "")
                {
                    string[] DAT = VAL[1].Split(',');
                    byte[] STRBAT = new CIPs().STRs2BYTEs(DAT);
                    // Byte 0 is the length and the text follows, so "3,41,42,43" becomes "ABC".
                    // Fewer than two bytes, or fewer than the length claims, gives an empty
                    // string.
                    if (STRBAT != null && STRBAT.Length > 1 && STRBAT.Length >= STRBAT[0] + 1)
                    {
                        byte[] bt = new byte[STRBAT[0]];
                        Array.Copy(STRBAT, 1, bt, 0, STRBAT[0]);//1 是字符串长度
                        return Encoding.Default.GetString(bt);
                    }
                }
                return "";
            }
        }
        private static object LockGSTRINGs = new object();
        /// <summary>
        /// Reads strings stored back to back, each as a length byte followed by its bytes, and
        /// returns the ones numbered ST to ST + LEN - 1.
        /// </summary>
        public static string[] GSTRINGs(int pid, string ADDR, int ST, int LEN)
        {
            lock (LockGSTRINGs)
            {
                //达后续多重线程使用 弃用string szStr 方式
                string[] RET = new string[LEN];

                string[] VAL = GETVAL(pid, ADDR, ST + LEN);
                if (VAL[0] != "" && VAL[1] != "")
                {
                    string[] DAT = VAL[1].Split(',');
                    byte[] STRBAT = new CIPs().STRs2BYTEs(DAT);

                    int ii = 0;
                    int val_p = 0;
                    int val_l = 0;
                    // Walks from the first string, because a position is only known by adding up
                    // the lengths before it; strings before ST are skipped but still move val_p
                    // forward.
                    for (int i = 0; i < ST + LEN; i++)
                    {
                        // At least one byte must follow the length byte, so a zero-length string
                        // in the final byte is not read; its slot, like any slot not reached,
                        // stays null.
                        if (STRBAT != null && STRBAT.Length > val_p + 1)
                        {
                            val_l = STRBAT[val_p];
                            // A length that runs past the end of the data stops the walk.
                            if (STRBAT.Length < val_p + val_l + 1)
                            {
                                break;
                            }
                            if (i >= ST)
                            {
                                byte[] bt = new byte[val_l];
                                Array.Copy(STRBAT, val_p + 1, bt, 0, STRBAT[val_p]);
                                RET[ii] = Encoding.Default.GetString(bt); ii++;
                            }

                            // For bytes "1,41,2,42,43" with ST 1 and LEN 1, the first string is
                            // skipped, val_p becomes 2, and RET[0] is "BC".
                            val_p += val_l + 1;
                        }
                    }
                }
                return RET;
            }
        }
        private static object LockGET_VAL = new object();
        // 返回实时 通讯值  伪代码
        public static uint GET_VAL(int pid, string ADDR, string TYPE)
        {
            lock (LockGET_VAL)
            {
                if (CIPs.DAT.Count >= pid)
                {
                    //任何一层会自动锁，或被锁，线程安全。
                    if (TYPE == "Bit")
                    {
                        return 0;
                    }
                    else if (TYPE == "BYTE")
                    {
                        return 0;
                    }
                    else if (TYPE == "INT16" || TYPE == "UINT16")
                    {
                        return 0;
                    }
                    else if (TYPE == "INT32" || TYPE == "UINT32" || TYPE == "F32")
                    {
                        return 0;
                    }
                }
                return 0;
            }
        }
        private static object LockGET_STR = new object();
        public static uint GET_STR(int pid, string ADDR)
        {
            lock (LockGET_STR)
            {
                //任何一层会自动锁，或被锁，线程安全。
                if (CIPs.DAT.Count >= pid)
                {
                }
                return 0;
            }
        }
        /// <summary>
        /// Each setter locks only its own object, so two different setters may run at once;
        /// SET_INT16, SET_INT32, SET_INT64 and SET_F32 take their own lock and then that of the
        /// setter they call.
        /// </summary>
        private static object LockSET_BIT = new object();
        public static void SET_BIT(int pid, string ADDR, ushort VAL)
        {
            lock (LockSET_BIT)
            {
                // The value goes straight to EIP_CIP.WRITE, widened to ulong, with an empty
                // string; this method does not touch DAT.
                new EIP_CIP().WRITE(pid, ADDR, new ulong[] { VAL }, "");
            }
        }
        private static object LockSET_BYTE = new object();
        public static void SET_BYTE(int pid, string ADDR, byte VAL)
        {
            lock (LockSET_BYTE)
            {
                new EIP_CIP().WRITE(pid, ADDR, new ulong[] { VAL }, "");
            }
        }
        private static object LockSET_INT16 = new object();
        public static void SET_INT16(int pid, string ADDR, Int16 VAL)
        {
            lock (LockSET_INT16)
            {
                // The cast keeps the bit pattern, so -1 is sent as 0xFFFF.
                CIPs.SET_WORD(pid, ADDR, (ushort)VAL);
            }
        }
        private static object LockSET_INT32 = new object();
        public static void SET_INT32(int pid, string ADDR, Int32 VAL)
        {
            lock (LockSET_INT32)
            {
                // Bit pattern kept here too: -1 is sent as 0xFFFFFFFF.
                CIPs.SET_DWORD(pid, ADDR, (uint)VAL);
            }
        }
        private static object LockSET_INT64 = new object();
        public static void SET_INT64(int pid, string ADDR, Int64 VAL)
        {
            lock (LockSET_INT64)
            {
                CIPs.SET_LWORD(pid, ADDR, (ulong)VAL);
            }
        }
        private static object LockSET_F32 = new object();
        public static void SET_F32(int pid, string ADDR, float VAL)
        {
            lock (LockSET_F32)
            {
                //按小数位数的 全部转换为int32
                string vs = VAL.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // 12.5 gives "12.5", so sl has two parts, R becomes 125, and 1 decimal place is
                // passed to FloatFormatInt32; a whole number such as 3 gives R = 3 and 0 decimals.
                string[] sl = vs.Split('.');
                int R;
                // If the digits do not parse as an int, as with an exponent form like "1E+20" or
                // too many digits, R stays 0; a negative R is passed on as its two's-complement
                // uint.
                int.TryParse(vs.Replace(".", ""), out R);
                CIPs.SET_DWORD(pid, ADDR, (uint)new DCON().FloatFormatInt32((uint)R, (uint)(sl.Length == 2 ? sl[1].Length : 0)));
            }
        }
        private static object LockSET_String = new object();
        public static void SET_STRING(int pid, string ADDR, string STR)
        {
            lock (LockSET_String)
            {
                // Strings pass an empty value array and put the text in the last argument.
                new EIP_CIP().WRITE(pid, ADDR, new ulong[0], STR);
            }
        }
        private static object LockSET_4Wd = new object();
        public static void SET_LWORD(int pid, string ADDR, ulong VAL)
        {
            lock (LockSET_4Wd)
            {
                new EIP_CIP().WRITE(pid, ADDR, new ulong[] { VAL }, "");
            }
        }
        private static object LockSET_2Wd = new object();
        public static void SET_DWORD(int pid, string ADDR, uint VAL)
        {
            lock (LockSET_2Wd)
            {
                new EIP_CIP().WRITE(pid, ADDR, new ulong[] { VAL }, "");
            }
        }
        private static object LockSET_Wds = new object();
        public static void SET_WORDs(int pid, string ADDR, ushort[] VAL)
        {
            lock (LockSET_Wds)
            {
                // Each word is widened to ulong, one array item per word.
                new EIP_CIP().WRITE(pid, ADDR, Array.ConvertAll(VAL, v => (ulong)v), "");
            }
        }
        private static object LockSET_Wd = new object();
        public static void SET_WORD(int pid, string ADDR, ushort VAL)
        {
            lock (LockSET_Wd)
            {
                new EIP_CIP().WRITE(pid, ADDR, new ulong[] { VAL }, "");
            }
        }

        //**************指令调用PLC种类
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            // Both instance methods pass their arguments unchanged to a new EIP_CIP.
            new EIP_CIP().Send_Control(pid, ADDR, MOD, VSTR);
        }
        public void SendValue(int pid, string ADDR, string AType, string[] val)
        {
            new EIP_CIP().SendValue(pid, ADDR, AType, val);
        }
    }
}
