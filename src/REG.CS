using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Net.NetworkInformation;
using System.Management;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Drawing.Drawing2D;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Speech;
using System.Speech.Synthesis;
using System.Speech.Recognition;

namespace GARSATEC
{
    public class REG
    {
        #region 内存
        private static ushort[,] wx = new ushort[32, 8192];
        private static ushort[,] wy = new ushort[32, 8192];
        private static ushort[,] wr = new ushort[32, 8192];
        private static ushort[,] ad = new ushort[32, 8192];
        private static ushort[,] dt = new ushort[32, 65536];
        private static ushort[,] ur = new ushort[32, 65536];
        private static byte[,] wx_ = new byte[32, 8192];
        private static byte[,] wy_ = new byte[32, 8192];
        private static byte[,] wr_ = new byte[32, 8192];
        private static byte[,] ad_ = new byte[32, 8192];
        private static byte[,] dt_ = new byte[32, 65536];
        private static byte[,] ur_ = new byte[32, 65536];
        public static bool[] AFH = new bool[32];
        public static ushort[,] WX { get { return wx; } set { wx = value; } }
        public static ushort[,] WY { get { return wy; } set { wy = value; } }
        public static ushort[,] WR { get { return wr; } set { wr = value; } }
        public static ushort[,] AD { get { return ad; } set { ad = value; } }
        public static ushort[,] DT { get { return dt; } set { dt = value; } }
        public static ushort[,] UR { get { return ur; } set { ur = value; } }
        public static ushort GX(int ID, int C) { if (wx_[ID, C] == 0) { wx_[ID, C] = 1; AFH[ID] = true; } return (wx[ID, C]); }
        public static ushort GY(int ID, int C) { if (wy_[ID, C] == 0) { wy_[ID, C] = 1; AFH[ID] = true; } return (wy[ID, C]); }
        public static ushort GR(int ID, int C) { if (wr_[ID, C] == 0) { wr_[ID, C] = 1; AFH[ID] = true; } return (wr[ID, C]); }
        public static ushort GA(int ID, int C) { if (ad_[ID, C] == 0) { ad_[ID, C] = 1; AFH[ID] = true; } return (ad[ID, C]); }
        public static ushort GD(int ID, int C) { if (dt_[ID, C] == 0) { dt_[ID, C] = 1; AFH[ID] = true; } return (dt[ID, C]); }
        public static ushort GU(int ID, int C) { if (ur_[ID, C] == 0) { ur_[ID, C] = 1; } return (ur[ID, C]); }


        public void GMA(int pid)
        {
            if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
            {
                COM.SENDTXTs[pid] = GMA_8BIT(pid);
            }
            else if (PControl.PNA[pid].IndexOf("_DVP") > -1 || PControl.PNA[pid].IndexOf("_FX") > -1)
            {
                string byteText = GMA_8BIT(pid);
                string wordText = GMA_Normal(pid);
                COM.SENDTXTs[pid] = byteText + (byteText.Length > 0 ? ";" : "") + wordText;
            }
            else
            {
                COM.SENDTXTs[pid] = GMA_Normal(pid);
            }
        }

        string HOUZHUI = "";
        public string GMA_Normal(int pid)
        {
            string T = "";
            try
            {
                int scale = 0;
                string startText = "";
                int maxSpan = 64;
                if (PControl.PNA[pid].IndexOf("PANASONIC_MEWTOCOL") > -1) { maxSpan = 25; }
                if (PControl.PNA[pid].IndexOf("FX_MC_QNA_1E") > -1) { maxSpan = 31; }
                if (PControl.PNA[pid].IndexOf("KEYENCE") > -1) { HOUZHUI = "00"; }
                if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1) { HOUZHUI = "0"; }

                string[] ADDR = new string[5] { "X", "Y", "M", "D", "A" };
                for (int area = 0; area < ADDR.Length; area++)
                {
                    int prev = 0;
                    int next = 0;
                    int start = 0;
                    int size = 0;
                    List<int> used = new List<int>();
                    if (area == 0) { size = WX.GetLength(1); for (int z = 0; z < size; z++) { if (wx_[pid, z] > 0) { used.Add(z); } } }
                    if (area == 1) { size = WY.GetLength(1); for (int z = 0; z < size; z++) { if (wy_[pid, z] > 0) { used.Add(z); } } }
                    if (area == 2) { size = WR.GetLength(1); for (int z = 0; z < size; z++) { if (wr_[pid, z] > 0) { used.Add(z); } } }
                    if (area == 3) { size = DT.GetLength(1); for (int z = 0; z < size; z++) { if (dt_[pid, z] > 0) { used.Add(z); } } }
                    if (area == 4) { size = AD.GetLength(1); for (int z = 0; z < size; z++) { if (ad_[pid, z] > 0) { used.Add(z); } } }
                    for (int z = 0; z < used.Count; z++)
                    {
                        prev = start = used[z];
                        for (int i = z + 1; i < used.Count; i++)
                        {
                            next = used[i];
                            if (next - prev > 4 || next - start > maxSpan) { break; }
                            z = i;
                            prev = next;
                        }
                        int count = used[z] - start + 1;
                        if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1 || PControl.PNA[pid].IndexOf("FX_MC_QNA_1E") > -1 || PControl.PNA[pid].IndexOf("FX_MC_QNA_3E") > -1 || PControl.PNA[pid].IndexOf("FX_SERIAL") > -1)
                        {
                            if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                            {
                                if (ADDR[area] == "D" || ADDR[area] == "M") { startText = (start * (ADDR[area] == "M" ? 16 : 1)).ToString(); } else { startText = start.ToString("x").ToUpper(); }
                                T += "GET-DT," + ADDR[area] + "," + startText + (ADDR[area] != "D" && ADDR[area] != "M" ? HOUZHUI : "") + "," + count.ToString() + ";";
                            }
                            else
                            {
                                if (ADDR[area] == "D" || ADDR[area] == "M")
                                {
                                    scale = ADDR[area] == "D" ? 1 : 16;
                                    T += "GET-DT," + ADDR[area] + "," + (start * scale).ToString() + "," + count.ToString() + ";";
                                }
                            }
                        }
                        else if (PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1)
                        {
                            T += "GET-DT," + ADDR[area] + "," + (start * (ADDR[area] == "D" || ADDR[area] == "A" ? 1 : 16)).ToString() + "," + count.ToString() + ";";
                        }
                        else
                        {
                            T += "GET-DT," + ADDR[area] + "," + start.ToString() + (ADDR[area] != "D" ? HOUZHUI : "") + "," + count.ToString() + ";";
                        }
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(e.ToString(), CONFIG.GEV("GMA_Normal")); }
            return T.TrimEnd(';');
        }

        public string GMA_8BIT(int pid)
        {
            string T = "";
            try
            {
                int maxGap = 8;
                int maxSpan = 64;
                string startText = "";
                string[] ADDR = new string[4] { "I", "Q", "M", "V" };
                if (PControl.PNA[pid].IndexOf("_FX") > -1) { maxSpan = 31; ADDR = new string[4] { "X", "Y", "M", "D" }; }
                if (PControl.PNA[pid].IndexOf("FX_SERIAL") > -1) { maxSpan = 15; }
                for (int area = 0; area < ADDR.Length; area++)
                {
                    int prev = 0;
                    int next = 0;
                    int start = 0;
                    int size = 0;
                    List<int> used = new List<int>();
                    if (area == 0) { size = IB.GetLength(1); for (int z = 0; z < size; z++) { if (ib_[pid, z] > 0) { used.Add(z); } } }
                    if (area == 1) { size = QB.GetLength(1); for (int z = 0; z < size; z++) { if (qb_[pid, z] > 0) { used.Add(z); } } }
                    if (area == 2) { size = MB.GetLength(1); for (int z = 0; z < size; z++) { if (mb_[pid, z] > 0) { used.Add(z); } } }
                    if (area == 3) { size = VB.GetLength(1); for (int z = 0; z < size; z++) { if (vb_[pid, z] > 0) { used.Add(z); } } }
                    for (int z = 0; z < used.Count; z++)
                    {
                        prev = start = used[z];
                        for (int i = z + 1; i < used.Count; i++)
                        {
                            next = used[i];
                            if (next - prev > maxGap || next - start > maxSpan) { break; }
                            z = i;
                            prev = next;
                        }
                        int count = used[z] - start + 1;
                        if (PControl.PNA[pid].IndexOf("_FX") > -1)
                        {
                            if (ADDR[area] == "D" || ADDR[area] == "M") { startText = start.ToString(); } else { startText = Convert.ToString(start, 8) + "0"; }
                            T += "GET-DT," + ADDR[area] + "," + startText + "," + count.ToString() + ";";
                        }
                        else
                        {
                            T += "GET-DT," + ADDR[area] + "," + start.ToString() + "," + count.ToString() + ";";
                        }
                    }
                }
                if (PControl.PNA[pid].IndexOf("S7") > -1 && db_.Count > pid && db_.Count > 0 && db_[pid] != null)
                {
                    for (int i = 0; i < db_[pid].Count; i++)
                    {
                        int prev = 0;
                        int next = 0;
                        int start = 0;
                        int size = 0;
                        List<int> used = new List<int>();
                        size = db_[pid][i].Count; for (int z = 0; z < size; z++) { if (db_[pid][i][z] > 0) { used.Add(z); } }
                        for (int z = 0; z < used.Count; z++)
                        {
                            prev = start = used[z];
                            for (int j = z + 1; j < used.Count; j++)
                            {
                                next = used[j];
                                if (next - prev > maxGap || next - start > maxSpan) { break; }
                                z = j;
                                prev = next;
                            }
                            int count = used[z] - start + 1;
                            T += "GET-DT,DB," + i + "." + start.ToString() + "," + count.ToString() + ";";
                        }
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(e.ToString(), "GAM"); }
            return T.TrimEnd(';');
        }
        private static byte[,] ib = new byte[32, 8192];
        private static byte[,] qb = new byte[32, 8192];
        private static byte[,] mb = new byte[32, 65536];
        private static byte[,] vb = new byte[32, 65536];
        private static byte[,] ub = new byte[32, 65536];
        public static byte[,] IB { get { return ib; } set { ib = value; } }
        public static byte[,] QB { get { return qb; } set { qb = value; } }
        public static byte[,] MB { get { return mb; } set { mb = value; } }
        public static byte[,] VB { get { return vb; } set { vb = value; } }
        public static byte[,] UB { get { return ub; } set { ub = value; } }
        private static byte[,] ib_ = new byte[32, 8192];
        private static byte[,] qb_ = new byte[32, 8192];
        private static byte[,] mb_ = new byte[32, 65536];
        private static byte[,] vb_ = new byte[32, 65536];
        private static byte[,] ub_ = new byte[32, 65536];
        public static List<List<List<Byte>>> db = new List<List<List<Byte>>>();
        public static List<List<List<Byte>>> db_ = new List<List<List<Byte>>>();
        public static ushort GI(int ID, int C) { if (ib_[ID, C] == 0) { ib_[ID, C] = 1; AFH[ID] = true; } return (ib[ID, C]); }
        public static ushort GQ(int ID, int C) { if (qb_[ID, C] == 0) { qb_[ID, C] = 1; AFH[ID] = true; } return (qb[ID, C]); }
        public static ushort GM(int ID, int C) { if (mb_[ID, C] == 0) { mb_[ID, C] = 1; AFH[ID] = true; } return (mb[ID, C]); }
        public static ushort GV(int ID, int C) { if (vb_[ID, C] == 0) { vb_[ID, C] = 1; AFH[ID] = true; } return (vb[ID, C]); }
        #endregion
        #region 数据交换
        private static object LockGET_String = new object();
        private static object LockGET_S7String = new object();
        private static object LockGET_VAL = new object();
        private static object LockGET_4Wd = new object();
        private static object LockGET_GET_DWds = new object();
        private static object LockGET_GET_Wds = new object();
        private static object LockGET_F32s = new object();
        private static object LockGET_F32 = new object();
        private static object LockGET_2Wd = new object();
        private static object LockGET_Wd = new object();
        private static object LockGET_VB = new object();
        private static object LockGET_Bit = new object();
        private static object LockSET_String = new object();
        public static bool[] IS_UR_UP = new bool[CONFIG.MOD_IP_PORT_COM.Length];
        private static object LockUR_SET_Wd = new object();
        private static object LockSET_4Wd = new object();
        private static object LockSET_2Wd = new object();
        private static object LockSET_Wds = new object();
        private static object LockSET_INT16 = new object();
        private static object LockSET_INT32 = new object();
        private static object LockSET_INT64 = new object();
        private static object LockSET_F32 = new object();
        private static object LockSET_Wd = new object();
        private static object LockSET_Wb = new object();
        private static object LockSET_Wbs = new object();
        private static object LockSET_Bit = new object();
        private static object LockSEND_LWord = new object();
        private static object LockSEND_DWord = new object();
        #region 交换
        ///<summary>高位低位互换,数据类型32位</summary>
        public uint WordExchange(uint val)
        {
            return ((val & 0xffff) << 16) + (val >> 16);
        }
        ///<summary>16位 高字节低字节互换,数据类型16位</summary>
        public UInt16 ByteExchange(UInt16 val)
        {
            return (UInt16)(((val & 0xff) << 8) + (val >> 8));
        }
        #endregion
        #region 读取
        public static string GET_STRING(int pid, string ADDR, int len) { return GET_STRING(pid, ADDR, len, "String"); }
        public static string GET_STRING(int pid, string ADDR, int len, string TYPE)
        {
            try
            {
                if (ADDR.Length < 2) { return ""; }
                lock (LockGET_String)
                {
                    bool isEnd = false;
                    if (new PClass().ISU(ADDR))
                    {
                        string h1 = ADDR.Substring(0, 1);
                        bool isNumber = UInt16.TryParse(ADDR.Substring(1, ADDR.Length - 1), out UInt16 a1);
                        UInt16 word = 0;
                        byte[] bytes = new byte[len]; int textLen = 0;
                        if (isNumber)
                        {
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_WORD(pid, h1 + (a1 + i / 2).ToString());
                                bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                        }
                        byte[] textBytes = new byte[textLen];
                        Array.Copy(bytes, 0, textBytes, 0, textLen);
                        return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                    }
                    else if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        int l1 = ADDR.Substring(0, 1) == "U" ? 1 : 2;
                        string h1 = ADDR.Substring(0, l1);
                        int a1 = Convert.ToInt32(ADDR.Substring(l1, ADDR.Length - l1));
                        UInt16 word = 0;
                        byte[] bytes = new byte[len]; int textLen = 0;
                        for (int i = 0; i < len; i++)
                        {
                            word = GET_WORD(pid, h1 + (a1 + i / 2).ToString());
                            bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                            if (bytes[i] == 0) { isEnd = true; }
                            if (!isEnd) { textLen = i + 1; }
                        }
                        byte[] textBytes = new byte[textLen];
                        Array.Copy(bytes, 0, textBytes, 0, textLen);
                        return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        return new MREG().GET_String(pid, ADDR, len, TYPE);
                    }
                    else if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        ADDR.Replace("I", "").Replace("Q", "");
                        string h1 = ADDR.Substring(0, 1);
                        UInt16 word = 0;
                        byte[] bytes = new byte[len]; int textLen = 0;
                        int t1 = 0;
                        if (int.TryParse(h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR, out t1))
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_WORD(pid, h1 + (t1 + i / 2).ToString());
                                bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                            byte[] textBytes = new byte[textLen];
                            Array.Copy(bytes, 0, textBytes, 0, textLen);
                            return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                        }
                        else { return ""; }
                    }
                    else if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        string T1 = "";
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "MR";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "DM")
                        {
                            if (int.TryParse(ADDR.Substring(2, ADDR.Length - 2), out int a1)) { S1 = a1; R1 = "DM"; }
                        }
                        if (ADDR.Substring(0, 1) == "U")
                        {
                            if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int a1)) { S1 = a1; R1 = "U"; }
                        }
                        if (R1.Length > 0)
                        {
                            UInt16 word = 0;
                            byte[] bytes = new byte[len]; int textLen = 0;
                            for (int i = 0; i < len; i++)
                            {
                                if (i % 2 == 0) { word = GET_WORD(pid, R1 + (S1 + i / 2).ToString() + T1); }
                                bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                            byte[] textBytes = new byte[textLen];
                            Array.Copy(bytes, 0, textBytes, 0, textLen);
                            return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                        }
                        else { return ""; }
                    }
                    else if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        UInt16 word = 0;
                        byte[] bytes = new byte[len]; int textLen = 0;
                        int t1 = h1 == "M" ? 16 : 1;
                        int start = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                        for (int i = 0; i < len; i++)
                        {
                            word = GET_WORD(pid, h1 + (start + i / 2 * t1).ToString());
                            bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                            if (bytes[i] == 0) { isEnd = true; }
                            if (!isEnd) { textLen = i + 1; }
                        }
                        byte[] textBytes = new byte[textLen];
                        Array.Copy(bytes, 0, textBytes, 0, textLen);
                        return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        UInt16 word = 0;
                        byte[] bytes = new byte[len]; int textLen = 0;
                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int start = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_WORD(pid, h1 + (start + i / 2 * t1).ToString());
                                bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                        }
                        else
                        {
                            int y1t = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2));
                            int t2t = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_WORD(pid, h1 + ((y1t + i) * 10).ToString() + t2t.ToString());
                                bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                        }
                        byte[] textBytes = new byte[textLen];
                        Array.Copy(bytes, 0, textBytes, 0, textLen);
                        return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        UInt16 word = 0;
                        byte[] bytes = new byte[len]; int textLen = 0;
                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int start = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_WORD(pid, h1 + (start + i / 2 * t1).ToString());
                                bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                        }
                        else
                        {
                            int y1t = ADDR.Length > 1 ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                            int t2t = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_WORD(pid, h1 + ((y1t + i / 2) * 16 + t2t).ToString("X"));
                                bytes[i] = i % 2 == 0 ? (byte)word : (byte)(word >> 8);
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                        }
                        byte[] textBytes = new byte[textLen];
                        Array.Copy(bytes, 0, textBytes, 0, textLen);
                        return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        return GET_SIEMENS_STRING(pid, ADDR, len, TYPE);
                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        return PControl.OPCDA[pid].GET_VAL(ADDR);
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        return CIPs.GSTRING(pid, ADDR);
                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        return PControl.MQTTC[pid].GET_VAL(ADDR);
                    }
                    return "";
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_String(" + pid + "," + ADDR + "," + len + "," + TYPE + ")"); }
            return "";
        }
        public static string GET_SIEMENS_STRING(int pid, string ADDR, int len) { return GET_SIEMENS_STRING(pid, ADDR, len, "SIEMENS_String"); }
        public static string GET_SIEMENS_STRING(int pid, string ADDR, int len, string TYPE)
        {
            try
            {
                if (ADDR.Length < 2) { return ""; }
                lock (LockGET_S7String)
                {
                    bool isEnd = false;
                    if (TYPE != "SIEMENS_String")
                    {
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            string h1 = ADDR.Substring(0, 1);
                            int start = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1));
                            UInt16 word = 0;
                            byte[] bytes = new byte[len]; int textLen = 0;
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_WORD(pid, h1 + (start + i / 2 * 2).ToString());
                                bytes[i] = i % 2 == 0 ? (byte)(word >> 8) : (byte)word;
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                            byte[] textBytes = new byte[textLen];
                            Array.Copy(bytes, 0, textBytes, 0, textLen);
                            return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                        }
                        else if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            string h1 = ADDR.Substring(0, 1); int start = 0;
                            if (ADDR.Substring(0, 2) == "DB")
                            {
                                string[] t1 = ADDR.Split('.');
                                h1 = t1[0] + ".";
                                start = Convert.ToInt32(t1[1]);
                            }
                            else
                            {
                                start = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1));
                            }
                            UInt16 word = 0;
                            byte[] bytes = new byte[len]; int textLen = 0;
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_BYTE(pid, h1 + (start + i).ToString());
                                bytes[i] = (byte)word;
                                if (bytes[i] == 0) { isEnd = true; }
                                if (!isEnd) { textLen = i + 1; }
                            }
                            byte[] textBytes = new byte[textLen];
                            Array.Copy(bytes, 0, textBytes, 0, textLen);
                            return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                        }
                    }
                    else
                    {  //SIEMENS_String
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            string h1 = ADDR.Substring(0, 1);
                            int start = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1));
                            int charCount = GET_BYTE(pid, h1 + (start + 1).ToString());
                            start += 2;
                            UInt16 word = 0;
                            byte[] bytes = new byte[len]; int textLen = 0;
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_WORD(pid, h1 + (start + i / 2 * 2).ToString());
                                bytes[i] = i % 2 == 0 ? (byte)(word >> 8) : (byte)word;
                                if (textLen < charCount) { textLen = i + 1; }
                            }
                            byte[] textBytes = new byte[textLen];
                            Array.Copy(bytes, 0, textBytes, 0, textLen);
                            return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                        }
                        else if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            string h1 = ADDR.Substring(0, 1); int start = 0;
                            if (ADDR.Substring(0, 2) == "DB")
                            {
                                string[] t1 = ADDR.Split('.');
                                h1 = t1[0] + ".";
                                start = Convert.ToInt32(t1[1]);
                            }
                            else
                            {
                                start = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1));
                            }
                            int charCount = GET_BYTE(pid, h1 + (start + 1).ToString());
                            start += 2;
                            UInt16 word = 0;
                            byte[] bytes = new byte[len]; int textLen = 0;
                            for (int i = 0; i < len; i++)
                            {
                                word = GET_BYTE(pid, h1 + (start + i).ToString());
                                bytes[i] = (byte)word;
                                if (textLen < charCount) { textLen = i + 1; }
                            }
                            byte[] textBytes = new byte[textLen];
                            Array.Copy(bytes, 0, textBytes, 0, textLen);
                            return textLen > 0 ? Encoding.Default.GetString(textBytes) : "";
                        }
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_SIEMENS_String(" + pid + "," + ADDR + "," + len + "," + TYPE + ")"); }
            return "";
        }
        public static uint GET_VAL(int pid, string ADDR, string TYPE)
        {
            if (ADDR.Length < 2) { return 0; }
            try
            {
                lock (LockGET_VAL)
                {
                    if (TYPE == "Bit") { return GET_BIT(pid, ADDR); }
                    else if (TYPE == "BYTE") { return GET_BYTE(pid, ADDR); }
                    else if (TYPE == "INT16" || TYPE == "UINT16") { return GET_WORD(pid, ADDR); }
                    else if (TYPE == "INT32" || TYPE == "UINT32" || TYPE == "F32") { return GET_DWORD(pid, ADDR); }
                    else { return ((uint)GET_WORD(pid, ADDR.Substring(0, 2) + (Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2)) + 1).ToString()) << 16) + GET_WORD(pid, ADDR); }
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_VAL"); }
            return 0;
        }
        public static UInt64 GET_LWORD(int pid, string ADDR)
        {
            try
            {
                if (ADDR.Length < 2) { return 0; }
                lock (LockGET_4Wd)
                {
                    if (new PClass().ISU(ADDR))
                    {
                        return UInt16.TryParse(ADDR.Substring(1, ADDR.Length - 1), out UInt16 wd)
                            ? Convert.ToUInt64(GU(pid, wd)) + (Convert.ToUInt64(GU(pid, wd + 1)) << 16)
                            + (Convert.ToUInt64(GU(pid, wd + 2)) << 32) + (Convert.ToUInt64(GU(pid, wd + 3)) << 48)
                            : 0;
                    }
                    if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        uint y1 = Convert.ToUInt32(ADDR.Substring(2, ADDR.Length - 2));
                        return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + (Convert.ToUInt64(GET_DWORD(pid, ADDR.Substring(0, 2) + (y1 + 2).ToString())) << 32);
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        return new MREG().GET_4Wd(pid, ADDR);
                    }
                    else if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        ADDR.Replace("I", "").Replace("Q", "");
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = 0;
                        if (int.TryParse(h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR, out t1))
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            return Convert.ToUInt64(GET_WORD(pid, ADDR)) + (Convert.ToUInt64(GET_WORD(pid, h1 + (t1 + 2).ToString())) << 32);
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        string T1 = "";
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "MR";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "DM")
                        {
                            if (int.TryParse(ADDR.Substring(2, ADDR.Length - 2), out int a1)) { S1 = a1; R1 = "DM"; }
                        }
                        if (ADDR.Substring(0, 1) == "U")
                        {
                            if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int a1)) { S1 = a1; R1 = "U"; }
                        }
                        if (R1.Length > 0)
                        {
                            return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + (Convert.ToUInt64(GET_DWORD(pid, R1 + (S1 + 2).ToString() + T1)) << 32);
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = h1 == "M" ? 16 : 1;
                        int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                        return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + (Convert.ToUInt64(GET_DWORD(pid, h1 + (y1 + 2 * t1).ToString())) << 32);
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + (Convert.ToUInt64(GET_DWORD(pid, h1 + (y1 + 2 * t1).ToString())) << 32);
                        }
                        else
                        {
                            int t2 = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2));
                            return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + (Convert.ToUInt64(GET_DWORD(pid, h1 + (((y1 + 2) * 10) + t2).ToString())) << 32);
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }

                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + (Convert.ToUInt64(GET_DWORD(pid, h1 + (y1 + 2 * t1).ToString())) << 32);
                        }
                        else
                        {
                            int y1 = ADDR.Length > 1 ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                            int t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                            return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + (Convert.ToUInt64(GET_DWORD(pid, h1 + (((y1 + 2) * 16) + t2).ToString("X"))) << 32);
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            UInt32 y1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1));
                            return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + Convert.ToUInt64(GET_DWORD(pid, ADDR.Substring(0, 1) + (y1 + 4).ToString()));
                        }
                        else if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            if (ADDR.Substring(0, 2) == "DB")
                            {
                                string[] t1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                                return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + Convert.ToUInt64(GET_DWORD(pid, "DB" + t1[0] + "." + (Convert.ToUInt64(t1[1]) + 4).ToString()));
                            }
                            else
                            {
                                UInt32 y1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1));
                                return Convert.ToUInt64(GET_DWORD(pid, ADDR)) + Convert.ToUInt64(GET_DWORD(pid, ADDR.Substring(0, 1) + (y1 + 4).ToString()));
                            }
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        string v1 = PControl.OPCDA[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (v1.Substring(0, 1) == "-")
                            {
                                {
                                    if (Int64.TryParse(v1, out long a1)) { return (UInt64)a1; }
                                }
                            }
                            else
                            {
                                if (UInt64.TryParse(v1, out ulong a2)) { return a2; }
                            }
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        return CIPs.GET_LWORD(pid, ADDR);

                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        string v1 = PControl.MQTTC[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (v1.Substring(0, 1) == "-")
                            {
                                {
                                    if (Int64.TryParse(v1, out long a1)) { return (UInt64)a1; }
                                }
                            }
                            else
                            {
                                if (UInt64.TryParse(v1, out ulong a2)) { return a2; }
                            }
                        }

                    }

                    return 0;
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_LWORD:PLC" + pid + "=" + ADDR); }
            return 0;
        }
        public static uint[] GET_DWORDs(int pid, string ADDR, int LEN)
        {
            uint[] wds = new uint[LEN];
            if (ADDR.Length < 2) { return wds; }
            try
            {
                if (ADDR.Length < 2) { return wds; }
                lock (LockGET_GET_DWds)
                {
                    if (new PClass().ISU(ADDR))
                    {
                        if (UInt16.TryParse(ADDR.Substring(1, ADDR.Length - 1), out ushort WD))
                        {
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_DWORD(pid, "U" + (WD + i * 2).ToString());
                            }
                        }
                        return wds;
                    }
                    if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        uint y1 = Convert.ToUInt32(ADDR.Substring(2, ADDR.Length - 2));
                        for (int i = 0; i < LEN; i++)
                        {
                            wds[i] = GET_DWORD(pid, ADDR.Substring(0, 2) + (y1 + i * 2).ToString());
                        }
                        return wds;
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        return new MREG().GET_DWORDs(pid, ADDR, LEN);
                    }
                    else if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = 0;
                        if (int.TryParse(h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR, out t1))
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_DWORD(pid, h1 + (t1 + i * 2).ToString());
                            }
                            return wds;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        string T1 = "";
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "MR";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "DM")
                        {
                            if (int.TryParse(ADDR.Substring(2, ADDR.Length - 2), out int a1)) { S1 = a1; R1 = "DM"; }
                        }
                        if (ADDR.Substring(0, 1) == "U")
                        {
                            if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int a1)) { S1 = a1; R1 = "U"; }
                        }
                        for (int i = 0; i < LEN; i++)
                        {
                            wds[i] = GET_DWORD(pid, R1 + (S1 + i * 2).ToString() + T1);
                        }
                        return wds;
                    }
                    else if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = h1 == "M" ? 16 : 1;
                        int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                        for (int i = 0; i < LEN; i++)
                        {
                            wds[i] = GET_DWORD(pid, h1 + (y1 + i * 2 * t1).ToString());
                        }
                        return wds;
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_DWORD(pid, h1 + (y1 + i * 2 * t1).ToString());
                            }
                            return wds;
                        }
                        else
                        {
                            int t2 = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2));
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_DWORD(pid, h1 + (((y1 + i * 4) * 10) + t2).ToString());
                            }
                            return wds;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }

                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_DWORD(pid, h1 + (y1 + i * 2 * t1).ToString());
                            }
                            return wds;
                        }
                        else
                        {
                            int y1 = ADDR.Length > 1 ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                            int t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_DWORD(pid, h1 + (((y1 + i * 2) * 16) + t2).ToString("X"));
                            }
                            return wds;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            UInt32 y1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_DWORD(pid, ADDR.Substring(0, 1) + (y1 + i * 4).ToString());
                            }
                            return wds;
                        }
                        else if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            if (ADDR.Substring(0, 2) == "DB")
                            {
                                string[] t1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                                for (int i = 0; i < LEN; i++)
                                {
                                    wds[i] = GET_DWORD(pid, "DB" + t1[0] + "." + (Convert.ToUInt32(t1[1]) + i * 4).ToString());
                                }
                                return wds;
                            }
                            else
                            {
                                UInt32 y1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1));
                                for (int i = 0; i < LEN; i++)
                                {
                                    wds[i] = GET_DWORD(pid, ADDR.Substring(0, 1) + (y1 + i * 4).ToString());
                                }
                                return wds;
                            }
                        }
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_DWORDs:PLC" + pid + "=" + ADDR); }
            return wds;
        }
        public static UInt16 GET_UINT16(int pid, string ADDR) { return GET_WORD(pid, ADDR); }
        public static UInt16[] GET_UINT16s(int pid, string ADDR, int len) { return GET_WORDs(pid, ADDR, len); }
        public static UInt32 GET_UINT32(int pid, string ADDR) { return GET_DWORD(pid, ADDR); }
        public static UInt32[] GET_UINT32s(int pid, string ADDR, int len) { return GET_DWORDs(pid, ADDR, len); }
        public static Int16 GET_INT16(int pid, string ADDR) { return (Int16)GET_WORD(pid, ADDR); }
        public static Int16[] GET_INT16s(int pid, string ADDR, int len)
        {
            Int16[] retVal = new Int16[len];
            UInt16[] data = GET_WORDs(pid, ADDR, len);
            for (int i = 0; i < len; i++) retVal[i] = (Int16)data[i];
            return retVal;
        }
        public static Int32 GET_INT32(int pid, string ADDR) { return (Int32)GET_DWORD(pid, ADDR); }
        public static Int32[] GET_INT32s(int pid, string ADDR, int len)
        {
            Int32[] retVal = new Int32[len];
            UInt32[] data = GET_DWORDs(pid, ADDR, len);
            for (int i = 0; i < len; i++) retVal[i] = (Int32)data[i];
            return retVal;
        }
        public static UInt16[] GET_WORDs(int pid, string ADDR, int LEN)
        {
            UInt16[] wds = new UInt16[LEN];
            if (ADDR.Length < 2) { return wds; }
            try
            {
                lock (LockGET_GET_Wds)
                {
                    if (ADDR.Length > 1 && ADDR.Substring(0, 1) == "U")
                    {
                        if (UInt16.TryParse(ADDR.Substring(1, ADDR.Length - 1), out ushort WD))
                        {
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GU(pid, WD + i);
                            }
                        }
                        return wds;
                    }
                    if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        uint y1 = Convert.ToUInt32(ADDR.Substring(2, ADDR.Length - 2));
                        for (int i = 0; i < LEN; i++)
                        {
                            wds[i] = GET_WORD(pid, ADDR.Substring(0, 2) + (y1 + i).ToString());
                        }
                        return wds;
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        return new MREG().GET_WORDs(pid, ADDR, LEN);
                    }
                    else if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = 0;
                        if (int.TryParse(h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR, out t1))
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_WORD(pid, h1 + (t1 + i).ToString());
                            }
                            return wds;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        string T1 = "";
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "MR";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "DM")
                        {
                            if (int.TryParse(ADDR.Substring(2, ADDR.Length - 2), out int a1)) { S1 = a1; R1 = "DM"; }
                        }
                        if (ADDR.Substring(0, 1) == "U")
                        {
                            if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int a1)) { S1 = a1; R1 = "U"; }
                        }
                        for (int i = 0; i < LEN; i++)
                        {
                            wds[i] = GET_WORD(pid, R1 + (S1 + i).ToString() + T1);
                        }
                        return wds;
                    }
                    else if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = h1 == "M" ? 16 : 1;
                        int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                        for (int i = 0; i < LEN; i++)
                        {
                            wds[i] = GET_WORD(pid, h1 + (y1 + i * t1).ToString());
                        }
                        return wds;
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_WORD(pid, h1 + (y1 + i * t1).ToString());
                            }
                            return wds;
                        }
                        else
                        {
                            int t2 = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2));
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_WORD(pid, h1 + (((y1 + i * 2) * 10) + t2).ToString());
                            }
                            return wds;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }

                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_WORD(pid, h1 + (y1 + i * t1).ToString());
                            }
                            return wds;
                        }
                        else
                        {
                            int y1 = ADDR.Length > 1 ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                            int t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_WORD(pid, h1 + (((y1 + i) * 16) + t2).ToString("X"));
                            }
                            return wds;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            UInt32 y1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < LEN; i++)
                            {
                                wds[i] = GET_WORD(pid, ADDR.Substring(0, 1) + (y1 + i * 2).ToString());
                            }
                            return wds;
                        }
                        else if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            if (ADDR.Substring(0, 2) == "DB")
                            {
                                string[] t1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                                for (int i = 0; i < LEN; i++)
                                {
                                    wds[i] = GET_WORD(pid, "DB" + t1[0] + "." + (Convert.ToUInt32(t1[1]) + i * 2).ToString());
                                }
                                return wds;
                            }
                            else
                            {
                                UInt32 y1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1));
                                for (int i = 0; i < LEN; i++)
                                {
                                    wds[i] = GET_WORD(pid, ADDR.Substring(0, 1) + (y1 + i * 2).ToString());
                                }
                                return wds;
                            }
                        }
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_WORDs:PLC" + pid + "=" + ADDR); }
            return wds;
        }
        public static float[] GET_F32s(int pid, string ADDR, int LEN)
        {
            float[] RE = new float[LEN];
            if (ADDR.Length < 2) { return RE; }
            try
            {
                lock (LockGET_F32s)
                {
                    uint[] wd = GET_DWORDs(pid, ADDR, LEN);
                    if (wd.Length > 0)
                    {
                        for (int i = 0; i < wd.Length; i++)
                        {
                            byte[] b1 = new byte[] { (byte)(wd[i] & 0xff), (byte)((wd[i] >> 8) & 0xff), (byte)((wd[i] >> 16) & 0xff), (byte)((wd[i] >> 24) & 0xff) };
                            RE[i] = BitConverter.ToSingle(b1, 0);
                        }
                        return RE;
                    }
                }
            }
            catch (Exception) { }
            return RE;
        }
        public static float GET_F32(int pid, string ADDR)
        {
            try
            {
                if (ADDR.Length < 2) { return 0; }
                lock (LockGET_F32)
                {
                    if (!new PClass().ISU(ADDR) && (PControl.PNA[pid].IndexOf("OPC") > -1 || PControl.PNA[pid].IndexOf("CIP") > -1 || PControl.PNA[pid].IndexOf("MQTT") > -1))
                    {
                        if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                        {
                            if (float.TryParse(PControl.OPCDA[pid].GET_VAL(ADDR), out float v1)) { return v1; }
                        }
                        if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                        {
                            if (float.TryParse(PControl.MQTTC[pid].GET_VAL(ADDR), out float v1)) { return v1; }
                        }
                        if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                        {
                            uint wd = CIPs.GET_DWORD(pid, ADDR);
                            return BitConverter.ToSingle(BitConverter.GetBytes(wd), 0);
                        }
                    }
                    else
                    {
                        uint wd = GET_DWORD(pid, ADDR);
                        return BitConverter.ToSingle(new byte[] { (byte)(wd & 0xff), (byte)((wd >> 8) & 0xff), (byte)((wd >> 16) & 0xff), (byte)((wd >> 24) & 0xff) }, 0);
                    }
                }
            }
            catch (Exception) { }
            return 0;
        }
        public static uint GET_DWORD(int pid, string ADDR)
        {
            try
            {
                if (pid >= CONFIG.PlcCount) { return 0; }
                if (ADDR.Length < 2) { return 0; }
                lock (LockGET_2Wd)
                {
                    if (new PClass().ISU(ADDR))
                    {
                        return UInt16.TryParse(ADDR.Substring(1, ADDR.Length - 1), out UInt16 wd)
                            ? Convert.ToUInt32(GU(pid, wd)) + (Convert.ToUInt32(GU(pid, wd + 1)) << 16)
                            : 0;
                    }
                    if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        uint y1 = Convert.ToUInt32(ADDR.Substring(2, ADDR.Length - 2));
                        return Convert.ToUInt32(GET_WORD(pid, ADDR)) + (Convert.ToUInt32(GET_WORD(pid, ADDR.Substring(0, 2) + (y1 + 1).ToString())) << 16);
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        return new MREG().GET_2Wd(pid, ADDR);
                    }
                    else if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        ADDR.Replace("I", "").Replace("Q", "");
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = 0;
                        if (int.TryParse(h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR, out t1))
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            return Convert.ToUInt32(GET_WORD(pid, ADDR)) + (Convert.ToUInt32(GET_WORD(pid, h1 + (t1 + 1).ToString())) << 16);
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        string T1 = "";
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "MR";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "DM")
                        {
                            if (int.TryParse(ADDR.Substring(2, ADDR.Length - 2), out int a1)) { S1 = a1; R1 = "DM"; }
                        }
                        if (ADDR.Substring(0, 1) == "U")
                        {
                            if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int a1)) { S1 = a1; R1 = "U"; }
                        }
                        if (R1.Length > 0)
                        {
                            return Convert.ToUInt32(GET_WORD(pid, ADDR)) + (Convert.ToUInt32(GET_WORD(pid, R1 + (S1 + 1).ToString() + T1)) << 16);
                        }
                        else
                        {
                            return 0;
                        }

                    }
                    else if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = h1 == "M" ? 16 : 1;
                        int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                        return Convert.ToUInt32(GET_WORD(pid, ADDR)) + (Convert.ToUInt32(GET_WORD(pid, h1 + (y1 + t1).ToString())) << 16);
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            return Convert.ToUInt32(GET_WORD(pid, ADDR)) + (Convert.ToUInt32(GET_WORD(pid, h1 + (y1 + t1).ToString())) << 16);
                        }
                        else
                        {
                            int t2 = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2));
                            return Convert.ToUInt32(GET_WORD(pid, ADDR)) + (Convert.ToUInt32(GET_WORD(pid, h1 + (((y1 + 2) * 10) + t2).ToString())) << 16);
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }

                        if (h1 == "M" || h1 == "D" || h1 == "U")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            return Convert.ToUInt32(GET_WORD(pid, ADDR)) + (Convert.ToUInt32(GET_WORD(pid, h1 + (y1 + t1).ToString())) << 16);
                        }
                        else
                        {
                            int y1 = ADDR.Length > 1 ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                            int t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                            return Convert.ToUInt32(GET_WORD(pid, ADDR)) + (Convert.ToUInt32(GET_WORD(pid, h1 + (((y1 + 1) * 16) + t2).ToString("X"))) << 16);
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            UInt32 y1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1));
                            return Convert.ToUInt32(((uint)GET_WORD(pid, ADDR)) << 16) + Convert.ToUInt32(GET_WORD(pid, ADDR.Substring(0, 1) + (y1 + 2).ToString()));
                        }
                        else if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            if (ADDR.Substring(0, 2) == "DB")
                            {
                                string[] t1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                                return Convert.ToUInt32(((uint)GET_WORD(pid, ADDR)) << 16) + Convert.ToUInt32(GET_WORD(pid, "DB" + t1[0] + "." + (Convert.ToUInt32(t1[1]) + 2).ToString()));
                            }
                            else
                            {
                                UInt32 y1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1));
                                return Convert.ToUInt32(((uint)GET_WORD(pid, ADDR)) << 16) + Convert.ToUInt32(GET_WORD(pid, ADDR.Substring(0, 1) + (y1 + 2).ToString()));
                            }
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        string v1 = PControl.OPCDA[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (v1.Substring(0, 1) == "-")
                            {
                                {
                                    if (Int32.TryParse(v1, out int a1)) { return (uint)a1; }
                                }
                            }
                            else
                            {
                                if (uint.TryParse(v1, out uint a2)) { return a2; }
                            }
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        return CIPs.GET_DWORD(pid, ADDR);

                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        string v1 = PControl.MQTTC[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (v1.Substring(0, 1) == "-")
                            {
                                {
                                    if (Int32.TryParse(v1, out int a1)) { return (uint)a1; }
                                }
                            }
                            else
                            {
                                if (uint.TryParse(v1, out uint a2)) { return a2; }
                            }
                        }

                    }
                    return 0;
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_DWORD:PLC" + pid + "=" + ADDR); }
            return 0;
        }
        public static UInt16 GET_WORD(int pid, string ADDR)
        {
            try
            {
                if (pid >= CONFIG.PlcCount) { return 0; }
                if (ADDR.Length < 2) { return 0; }
                lock (LockGET_Wd)
                {
                    if (new PClass().ISU(ADDR))
                    {
                        return UInt16.TryParse(ADDR.Substring(1, ADDR.Length - 1), out UInt16 wd) ? GU(pid, wd) : (UInt16)0;
                    }
                    else if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1) == "U" ? ADDR.Substring(0, 1) : ADDR.Substring(0, 2);
                        switch (h1)
                        {
                            case "WX":
                                return GX(pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2)));
                            case "WY":
                                return GY(pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2)));
                            case "WR":
                                return GR(pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2)));
                            case "DT":
                                return GD(pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2)));
                            case "U":
                                return GU(pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1)));
                            default:
                                return 0;
                        }
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        return new MREG().GET_Wd(pid, ADDR);
                    }
                    else if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        ADDR.Replace("I", "").Replace("Q", "");
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = 0;
                        if (int.TryParse(h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR, out t1))
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            switch (h1)
                            {
                                case "":
                                    return GY(pid, t1);
                                case "W":
                                    return GR(pid, t1);
                                case "D":
                                    return GD(pid, t1);
                                case "U":
                                    return GU(pid, t1);
                                default:
                                    return 0;
                            }
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        int S2 = 0;
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                S2 = Convert.ToInt32(v1.Substring(v1.Length - 2, 2));
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                S2 = Convert.ToInt32(v1.Substring(v1.Length - 2, 2));
                                R1 = "MR";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "DM")
                        {
                            if (int.TryParse(ADDR.Substring(2, ADDR.Length - 2), out int a1)) { S1 = a1; R1 = "DM"; }
                        }
                        if (ADDR.Substring(0, 1) == "U")
                        {
                            if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int a1)) { S1 = a1; R1 = "U"; }
                        }
                        switch (R1)
                        {
                            case "R":
                                {
                                    uint wd = S2 != 0 ? (uint)(GY(pid, S1 + 1) << 16) : 0;
                                    return (ushort)((wd + GY(pid, S1)) >> S2);
                                }
                            case "MR":
                                {
                                    uint wd = S2 != 0 ? (uint)(GR(pid, S1 + 1) << 16) : 0;
                                    return (ushort)((wd + GR(pid, S1)) >> S2);
                                }
                            case "DM":
                                return GD(pid, S1);
                            case "U":
                                return GU(pid, S1);
                            default:
                                return 0;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        switch (h1)
                        {
                            case "X":
                                if (new MARP().Is8Hex(ADDR.Substring(1, ADDR.Length - 2)) && new MARP().Is8Hex(ADDR.Substring(ADDR.Length - 1, 1)))
                                {
                                    int t1 = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 8);
                                    int t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 8);
                                    if (t2 == 0) { return (ushort)(((GI(pid, t1 + 1) << 8) + GI(pid, t1)) & 0xffff); }
                                    else { return (ushort)((((GI(pid, t1 + 2) << 16) + (GI(pid, t1 + 1) << 8) + GI(pid, t1))) >> t2 & 0xffff); }
                                }
                                break;
                            case "Y":
                                if (new MARP().Is8Hex(ADDR.Substring(1, ADDR.Length - 2)) && new MARP().Is8Hex(ADDR.Substring(ADDR.Length - 1, 1)))
                                {
                                    int t1 = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 8);
                                    int t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 8);
                                    if (t2 == 0) { return (ushort)(((GQ(pid, t1 + 1) << 8) + GQ(pid, t1)) & 0xffff); }
                                    else { return (ushort)((((GQ(pid, t1 + 2) << 16) + (GQ(pid, t1 + 1) << 8) + GQ(pid, t1))) >> t2 & 0xffff); }
                                }
                                break;
                            case "M":
                                {
                                    if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int tv1))
                                    {
                                        int t1 = tv1 / 16;
                                        int t2 = tv1 % 16;
                                        if (t2 != 0)
                                        {
                                            uint wd = (uint)(GR(pid, t1 + 1) << 16);
                                            return (ushort)((wd + GR(pid, t1)) >> t2 & 0xffff);
                                        }
                                        else
                                        {
                                            return GR(pid, t1);
                                        }
                                    }
                                    break;
                                }
                            case "D":
                                return GD(pid, Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1)));
                            case "U":
                                return UR[pid, Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1))];
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        switch (h1)
                        {
                            case "X":
                                {
                                    int t1 = ADDR.Length > 1 ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                                    int t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                                    return (ushort)(((t2 == 0 ? 0 : (GX(pid, t1 + 1) << 16)) + GX(pid, t1)) >> t2 & 0xffff);
                                }
                            case "Y":
                                {
                                    int t1 = ADDR.Length > 1 ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                                    int t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                                    return (ushort)(((t2 == 0 ? 0 : (GY(pid, t1 + 1) << 16)) + GY(pid, t1)) >> t2 & 0xffff);
                                }
                            case "M":
                                {
                                    if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int tv1))
                                    {
                                        int t1 = tv1 / 16;
                                        int t2 = tv1 % 16;
                                        if (t2 != 0)
                                        {
                                            uint wd = (uint)(GR(pid, t1 + 1) << 16);
                                            return (ushort)((wd + GR(pid, t1)) >> t2 & 0xffff);
                                        }
                                        else
                                        {
                                            return GR(pid, t1);
                                        }
                                    }
                                    break;
                                }
                            case "D":
                                return GD(pid, Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1)));
                            case "U":
                                return UR[pid, Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1))];
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (ADDR.Substring(0, 2) != "DB")
                        {
                            int t1 = 0;
                            if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out t1))
                            {
                                switch (ADDR.Substring(0, 1))
                                {
                                    case "I":
                                        return (ushort)((GI(pid, t1) << 8) + GI(pid, t1 + 1));
                                    case "Q":
                                        return (ushort)((GQ(pid, t1) << 8) + GQ(pid, t1 + 1));
                                    case "M":
                                        return (ushort)((GM(pid, t1) << 8) + GM(pid, t1 + 1));
                                    case "V":
                                        return (ushort)((GV(pid, t1) << 8) + GV(pid, t1 + 1));
                                    case "U":
                                        return UR[pid, Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1))];
                                }
                            }
                        }
                        else
                        {
                            string[] t1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                            return (ushort)(Convert.ToUInt16(GET_BYTE(pid, ADDR) << 8) + Convert.ToUInt16(GET_BYTE(pid, "DB" + t1[0] + "." + (Convert.ToUInt32(t1[1]) + 1).ToString())));
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        string v1 = PControl.OPCDA[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (v1.Substring(0, 1) == "-")
                            {
                                if (Int16.TryParse(v1, out short a1)) { return (UInt16)a1; }
                            }
                            else
                            {
                                if (UInt16.TryParse(v1, out ushort a2)) { return a2; }
                            }
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        return CIPs.GET_WORD(pid, ADDR);

                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        string v1 = PControl.MQTTC[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (v1.Substring(0, 1) == "-")
                            {
                                if (Int16.TryParse(v1, out short a1)) { return (UInt16)a1; }
                            }
                            else
                            {
                                if (UInt16.TryParse(v1, out ushort a2)) { return a2; }
                            }
                        }

                    }
                    return 0;
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_WORD:PLC" + pid + "=" + ADDR); }
            return 0;
        }
        public static UInt16 GET_BYTE(int pid, string ADDR)
        {
            try
            {
                if (ADDR.Length < 2) { return 0; }
                lock (LockGET_VB)
                {
                    if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        int t1 = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 8);
                        switch (h1)
                        {
                            case "X":
                                return GI(pid, t1);
                            case "Y":
                                return GQ(pid, t1);
                            default:
                                return 0;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (ADDR.Substring(0, 2) == "DB")
                        {
                            int el = db.Count;
                            for (int j = el; j < pid + 1; j++)
                            {
                                db.Add(new List<List<Byte>>());
                                db_.Add(new List<List<Byte>>());
                            }
                            el = db[pid].Count;
                            string[] t1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                            int y1 = Convert.ToInt32(t1[0]);
                            for (int j = el; j < y1 + 1; j++)
                            {
                                db[pid].Add(new List<Byte>());
                                db_[pid].Add(new List<Byte>());
                            }
                            int y2 = Convert.ToInt32(t1[1]);
                            for (int j = db[pid][y1].Count; j < y2 + 1; j++)
                            {
                                db[pid][y1].Add(0);
                                db_[pid][y1].Add(0);
                            }
                            if (db_[pid][y1][y2] == 0) { db_[pid][y1][y2] = 1; AFH[pid] = true; }
                            return db[pid][y1][y2];
                        }
                        else
                        {
                            int t1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1).Split('.')[0]);
                            switch (ADDR.Substring(0, 1))
                            {
                                case "I":
                                    return GI(pid, t1);
                                case "Q":
                                    return GQ(pid, t1);
                                case "M":
                                    return GM(pid, t1);
                                case "V":
                                    return GV(pid, t1);
                                case "U":
                                    return UB[pid, t1];
                                default:
                                    return 0;
                            }
                        }

                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        string v1 = PControl.OPCDA[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (UInt16.TryParse(v1, out ushort a1)) { return a1; }
                        }

                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        return CIPs.GET_BYTE(pid, ADDR);

                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        string v1 = PControl.MQTTC[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (UInt16.TryParse(v1, out ushort a1)) { return a1; }
                        }
                    }
                    return 0;
                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_Wd"); }
            return 0;
        }
        public static ushort GET_BIT(int pid, string ADDR)
        {
            if (pid >= CONFIG.PlcCount) { return 0; }
            if (ADDR.Length < 2) { return 0; }
            try
            {
                lock (LockGET_Bit)
                {
                    if (ADDR == null || ADDR.Length < 1) { return 0; }
                    UInt16 WD = 0;
                    if (new PClass().ISU(ADDR))
                    {
                        if (ADDR.Length > 3) { WD = UR[pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 3))]; }
                        UInt16 WE = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 16);
                        return (UInt16)((WD >> WE) & 1);
                    }
                    else if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        if (ADDR.Length > 2)
                        {
                            switch (ADDR.Substring(0, 1))
                            {
                                case "X":
                                    WD = GX(pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2)));
                                    break;
                                case "Y":
                                    WD = GY(pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2)));
                                    break;
                                case "R":
                                    WD = GR(pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2)));
                                    break;
                                case "D":
                                    if (ADDR.Length > 4) { WD = GD(pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 4))); }
                                    break;
                                case "U":
                                    if (ADDR.Length > 3) { WD = UR[pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 3))]; }
                                    break;
                                default:
                                    return 0;
                            }
                            UInt16 WE = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 16);
                            return (UInt16)((WD >> WE) & 1);
                        }
                        return 0;
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        return new MREG().GET_Bit(pid, ADDR);
                    }
                    else if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        ADDR.Replace("I", "").Replace("Q", "");
                        string h1 = ADDR.Substring(0, 1);
                        string[] v1 = (h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR).Split('.');
                        if (int.TryParse(v1[0], out int wd) && v1.Length == 2)
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            switch (h1)
                            {
                                case "":
                                    WD = GY(pid, wd);
                                    break;
                                case "W":
                                    WD = GR(pid, wd);
                                    break;
                                case "D":
                                    WD = GD(pid, wd);
                                    break;
                                case "U":
                                    WD = UR[pid, wd];
                                    break;
                                default:
                                    return 0;
                            }
                            UInt16 WE = Convert.ToUInt16(v1[1]);
                            return (UInt16)((WD >> WE) & 1);
                        }
                        else { return 0; }
                    }
                    else if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        int wel = 0;
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                wel = Convert.ToInt32(v1.Substring(v1.Length - 2, 2));
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                wel = Convert.ToInt32(v1.Substring(v1.Length - 2, 2));
                                R1 = "MR";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "DM")
                        {
                            string[] v1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                            if (int.TryParse(v1[0], out int a1) && v1.Length == 2)
                            {
                                { S1 = a1; }
                                if (int.TryParse(v1[1], out a1))
                                {
                                    wel = a1;
                                    R1 = "DM";
                                }
                            }
                        }
                        if (ADDR.Substring(0, 1) == "U")
                        {
                            string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                            if (int.TryParse(v1[0], out int a1) && v1.Length == 2)
                            {
                                { S1 = a1; }
                                if (int.TryParse(v1[1], out a1))
                                {
                                    wel = a1;
                                    R1 = "U";
                                }
                            }
                        }
                        switch (R1)
                        {
                            case "R":
                                WD = GET_WORD(pid, ADDR);
                                return (UInt16)(WD & 1);
                            case "MR":
                                WD = GET_WORD(pid, ADDR);
                                return (UInt16)(WD & 1);
                            case "DM":
                                WD = DT[pid, S1];
                                break;
                            case "U":
                                WD = UR[pid, S1];
                                break;
                            default:
                                return 0;
                        }
                        if (R1 != "")
                        {
                            return (UInt16)((WD >> wel) & 1);
                        }
                        return 0;
                    }
                    else if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                        if (int.TryParse(v1[0], out int wel) && v1.Length == 2)
                        {
                            switch (ADDR.Substring(0, 1))
                            {
                                case "X":
                                    WD = GX(pid, wel);
                                    break;
                                case "Y":
                                    WD = GY(pid, wel);
                                    break;
                                case "M":
                                    int ws1 = wel % 16;
                                    int ws2 = wel / 16;
                                    return (UInt16)((GR(pid, ws2) >> ws1) & 1);
                                case "D":
                                    WD = GD(pid, wel);
                                    break;
                                case "U":
                                    WD = UR[pid, wel];
                                    break;
                                default:
                                    return 0;
                            }
                            UInt16 WE = Convert.ToUInt16(v1[1]);
                            return (UInt16)((WD >> WE) & 1);
                        }
                        else { return 0; }
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                        if (int.TryParse(v1[0], out int wel))
                        {
                            switch (ADDR.Substring(0, 1))
                            {
                                case "X":
                                    {
                                        WD = GET_BYTE(pid, ADDR);
                                        int wt = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 8);
                                        return (UInt16)((WD >> wt) & 1);
                                    }
                                case "Y":
                                    {
                                        WD = GET_BYTE(pid, ADDR);
                                        int wt = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 8);
                                        return (UInt16)((WD >> wt) & 1);
                                    }
                                case "M":
                                    {
                                        int ws1 = wel % 16;
                                        int ws2 = wel / 16;
                                        return (UInt16)((GR(pid, ws2) >> ws1) & 1);
                                    }
                                case "D":
                                    WD = GD(pid, wel);
                                    break;
                                case "U":
                                    WD = UR[pid, wel];
                                    break;
                                default:
                                    return 0;
                            }
                            UInt16 WE = Convert.ToUInt16(v1[1], 16);
                            return (UInt16)((WD >> WE) & 1);
                        }
                        else { return 0; }
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                        int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int wel);
                        switch (ADDR.Substring(0, 1))
                        {
                            case "X":
                                WD = GET_WORD(pid, ADDR);
                                return (UInt16)(WD & 1);
                            case "Y":
                                WD = GET_WORD(pid, ADDR);
                                return (UInt16)(WD & 1);
                            case "M":
                                int ws1 = wel % 16;
                                int ws2 = wel / 16;
                                return (UInt16)((GR(pid, ws2) >> ws1) & 1);
                            case "D":
                                WD = GD(pid, Convert.ToInt32(v1[0]));
                                break;
                            case "U":
                                WD = UR[pid, Convert.ToInt32(v1[0])];
                                break;
                            default:
                                return 0;
                        }
                        if (v1.Length == 2)
                        {
                            UInt16 WE = Convert.ToUInt16(v1[1], 16);
                            return (UInt16)((WD >> WE) & 1);
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        WD = GET_BYTE(pid, ADDR);
                        ushort wel = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);
                        return (UInt16)((WD >> wel) & 1);
                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        string v1 = PControl.OPCDA[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (v1 == "1" || v1.ToUpper() == "TRUE") { return 1; } else { return 0; }
                        }

                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        return CIPs.GET_BIT(pid, ADDR);

                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        string v1 = PControl.MQTTC[pid].GET_VAL(ADDR);
                        if (v1 != "")
                        {
                            if (v1 == "1" || v1.ToUpper() == "TRUE") { return 1; } else { return 0; }
                        }
                    }

                }
            }
            catch (Exception) { new PClass().WErrTxt("GET_BIT:PLC" + pid + "= " + ADDR + ";"); }
            return 0;
        }
        #endregion
        #region 发送
        public static void SET_STRING(int pid, string ADDR, string STR)
        {
            try
            {
                lock (LockSET_String)
                {
                    if (new PClass().ISU(ADDR))
                    {
                        STR += "\0";
                        byte[] b1 = Encoding.Default.GetBytes(STR);
                        ushort[] wd = new ushort[b1.Length / 2 + b1.Length % 2];
                        for (int i = 0; i < b1.Length; i++)
                        {
                            if (i % 2 == 0)
                                wd[i / 2] = (ushort)((Convert.ToUInt16(b1[i])));
                            else wd[i / 2] += (ushort)(Convert.ToUInt16(b1[i]) << 8);
                        }
                        string v1 = ADDR.Substring(0, 1);
                        if (UInt32.TryParse(ADDR.Substring(1, ADDR.Length - 1), out UInt32 a1))
                        {
                            for (int i = 0; i < wd.Length; i++)
                            {
                                SET_WORD(pid, v1 + (a1 + i).ToString(), wd[i]);
                            }
                        }
                        return;
                    }
                    else if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        STR += "\0";
                        byte[] b1 = Encoding.Default.GetBytes(STR);
                        ushort[] wd = new ushort[b1.Length / 2 + b1.Length % 2];
                        for (int i = 0; i < b1.Length; i++)
                        {
                            if (i % 2 == 0)
                                wd[i / 2] = (ushort)((Convert.ToUInt16(b1[i])));
                            else wd[i / 2] += (ushort)(Convert.ToUInt16(b1[i]) << 8);
                        }
                        string v1 = ADDR.Substring(0, 1) == "U" ? ADDR.Substring(0, 1) : ADDR.Substring(0, 2);
                        int a1 = ADDR.Substring(0, 1) == "U" ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1))
                            : Convert.ToInt32(ADDR.Substring(2, ADDR.Length - 2));
                        for (int i = 0; i < wd.Length; i++)
                        {
                            SET_WORD(pid, v1 + (a1 + i).ToString(), wd[i]);
                        }
                    }
                    if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        new MREG().SET_String(pid, ADDR, STR);
                    }
                    if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        STR += "\0";
                        byte[] b1 = Encoding.Default.GetBytes(STR);
                        ushort[] wd = new ushort[b1.Length / 2 + b1.Length % 2];
                        for (int i = 0; i < b1.Length; i++)
                        {
                            if (i % 2 == 0)
                                wd[i / 2] = (ushort)((Convert.ToUInt16(b1[i])));
                            else wd[i / 2] += (ushort)(Convert.ToUInt16(b1[i]) << 8);
                        }
                        ADDR.Replace("I", "").Replace("Q", "");
                        SET_WORDs(pid, ADDR, wd);
                    }
                    if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        STR += "\0";
                        byte[] b1 = Encoding.Default.GetBytes(STR);
                        ushort[] wd = new ushort[b1.Length / 2 + b1.Length % 2];
                        for (int i = 0; i < b1.Length; i++)
                        {
                            if (i % 2 == 0)
                                wd[i / 2] = (ushort)((Convert.ToUInt16(b1[i])));
                            else wd[i / 2] += (ushort)(Convert.ToUInt16(b1[i]) << 8);
                        }
                        SET_WORDs(pid, ADDR, wd);
                    }
                    if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        STR += "\0";
                        byte[] b1 = Encoding.Default.GetBytes(STR);
                        ushort[] wd = new ushort[b1.Length / 2 + b1.Length % 2];
                        for (int i = 0; i < b1.Length; i++)
                        {
                            if (i % 2 == 0)
                                wd[i / 2] = (ushort)((Convert.ToUInt16(b1[i])));
                            else wd[i / 2] += (ushort)(Convert.ToUInt16(b1[i]) << 8);
                        }
                        SET_WORDs(pid, ADDR, wd);

                    }
                    if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                        if (int.TryParse(v1[0], out int wel) && v1.Length == 1)
                        {
                            STR += "\0";
                            byte[] b1 = Encoding.Default.GetBytes(STR);
                            ushort[] wd = new ushort[b1.Length / 2 + b1.Length % 2];
                            for (int i = 0; i < b1.Length; i++)
                            {
                                if (i % 2 == 0)
                                    wd[i / 2] = (ushort)((Convert.ToUInt16(b1[i])));
                                else wd[i / 2] += (ushort)(Convert.ToUInt16(b1[i]) << 8);
                            }
                            SET_WORDs(pid, ADDR, wd);
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1 && ADDR.Substring(1, ADDR.Length - 1).Split('.').Length == 1)
                    {
                        STR += "\0";
                        byte[] b1 = Encoding.Default.GetBytes(STR);
                        ushort[] wd = new ushort[b1.Length / 2 + b1.Length % 2];
                        for (int i = 0; i < b1.Length; i++)
                        {
                            if (i % 2 == 0)
                                wd[i / 2] = (ushort)((Convert.ToUInt16(b1[i])));
                            else wd[i / 2] += (ushort)(Convert.ToUInt16(b1[i]) << 8);
                        }
                        SET_WORDs(pid, ADDR, wd);
                    }
                    if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        STR += "\0";
                        byte[] b1 = Encoding.Default.GetBytes(STR);
                        if (ADDR.Substring(0, 2) == "DB")
                        {
                            string[] v1 = ADDR.Split('.');
                            int wd = Convert.ToInt32(v1[1]);
                            for (int i = 0; i < b1.Length; i++)
                            {
                                SET_BYTE(pid, v1[0] + "." + (wd + i).ToString(), b1[i]);
                            }
                        }
                        else
                        {
                            string v1 = ADDR.Substring(0, 1);
                            int wd = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < b1.Length; i++)
                            {
                                SET_BYTE(pid, v1 + (wd + i).ToString(), b1[i]);
                            }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        PControl.OPCDA[pid].SET_VAL(ADDR, STR);
                    }
                    if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        CIPs.SET_STRING(pid, ADDR, STR);
                    }
                    if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        PControl.MQTTC[pid].SET_VAL(ADDR, STR);
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("SET_String"); }
        }
        public static void UR_SET_Wd(int pid, string ADDR, ulong VAL, string TYPE)
        {
            try
            {
                lock (LockUR_SET_Wd)
                {
                    if (TYPE == "INT16" || TYPE == "UINT16") { SET_WORD(pid, ADDR, (ushort)VAL); return; }
                    else if (TYPE == "INT32" || TYPE == "UINT32" || TYPE == "F32") { SET_DWORD(pid, ADDR, (uint)VAL); return; }
                }
            }
            catch (Exception) { new PClass().WErrTxt("UR_SET_Wd"); }
        }
        public static void SET_LWORD(int pid, string ADDR, UInt64 VAL)
        {
            try
            {
                lock (LockSET_4Wd)
                {
                    if (new PClass().ISU(ADDR))
                    {
                        SET_WORDs(pid, ADDR, new ushort[] { (UInt16)VAL, (UInt16)(VAL >> 16), (UInt16)(VAL >> 32), (UInt16)(VAL >> 48) });
                        return;
                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        PControl.OPCDA[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        CIPs.SET_LWORD(pid, ADDR, VAL); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        PControl.MQTTC[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1) { new MREG().SET_4Wd(pid, ADDR, VAL); return; }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") == -1) { SET_WORDs(pid, ADDR, new ushort[] { (UInt16)VAL, (UInt16)(VAL >> 16), (UInt16)(VAL >> 32), (UInt16)(VAL >> 48) }); }
                    else { SET_WORDs(pid, ADDR, new ushort[] { (UInt16)(VAL >> 48), (UInt16)(VAL >> 32), (UInt16)(VAL >> 16), (UInt16)VAL }); }
                }
            }
            catch (Exception) { new PClass().WErrTxt("SET_2Wd"); }
        }
        public static void SET_DWORD(int pid, string ADDR, uint VAL)
        {
            if (new PClass().ISU(ADDR))
            {
                SET_WORDs(pid, ADDR, new ushort[] { (UInt16)VAL, (UInt16)(VAL >> 16) });
                return;
            }
            try
            {
                lock (LockSET_2Wd)
                {
                    if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        PControl.OPCDA[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        CIPs.SET_DWORD(pid, ADDR, VAL); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        PControl.MQTTC[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("ANY_MODBUS") > -1) { new MREG().SET_2Wd(pid, ADDR, VAL); return; }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") == -1) { SET_WORDs(pid, ADDR, new ushort[] { (UInt16)VAL, (UInt16)(VAL >> 16) }); }
                    else { SET_WORDs(pid, ADDR, new ushort[] { (UInt16)(VAL >> 16), (UInt16)VAL }); }
                }
            }
            catch (Exception) { new PClass().WErrTxt("SET_2Wd"); }
        }
        public static void SET_WORDs(int pid, string ADDR, ushort[] VAL)
        {
            try
            {
                lock (LockSET_Wds)
                {
                    if (ADDR.Substring(0, 1) == "U")
                    {
                        int LEN = VAL.Length;
                        string h1 = ADDR.Substring(0, 1);
                        int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                        int y2 = 0;
                        for (int i = 0; i < LEN; i++)
                        {
                            y2 = y1 + i;
                            SET_WORD(pid, h1 + y2.ToString(), VAL[i]);
                        }
                        return;
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        CIPs.SET_WORDs(pid, ADDR, VAL);
                        return;
                    }
                    else if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        int LEN = VAL.Length;
                        string h1 = ADDR.Substring(0, 2);
                        int y1 = Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2));
                        int y2 = 0;
                        for (int i = 0; i < LEN; i++)
                        {
                            y2 = y1 + i;
                            SET_WORD(pid, h1 + y2.ToString(), VAL[i]);
                        }
                    }
                    if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        new MREG().SET_Wds(pid, ADDR, VAL);
                    }
                    if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        ADDR.Replace("I", "").Replace("Q", "");
                        string h1 = ADDR.Substring(0, 1);
                        int y1 = 0;
                        if (int.TryParse(h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR, out y1))
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            int LEN = VAL.Length;
                            for (int i = 0; i < LEN; i++) { SET_WORD(pid, h1 + (y1 + i).ToString(), VAL[i]); }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        string T1 = "";
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = v1.Substring(v1.Length - 2, 2);
                                R1 = "MR";
                            }
                        }
                        if ((ADDR.Substring(0, 2) == "DM") && int.TryParse(ADDR.Substring(2, ADDR.Length - 2).Split('.')[0], out int a2))
                        {
                            S1 = a2; T1 = "";
                            R1 = "DM";
                        }
                        if ((ADDR.Substring(0, 1) == "U") && int.TryParse(ADDR.Substring(1, ADDR.Length - 1).Split('.')[0], out int a3))
                        {
                            S1 = a3; T1 = "";
                            R1 = "U";
                        }
                        {
                            int LEN = VAL.Length;
                            for (int i = 0; i < LEN; i++) { SET_WORD(pid, R1 + ((S1 + i).ToString() + T1).ToString(), VAL[i]); }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        int LEN = VAL.Length;
                        string h1 = ADDR.Substring(0, 1);
                        int t1 = h1 == "M" ? 16 : 1;
                        int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                        for (int i = 0; i < LEN; i++) { SET_WORD(pid, h1 + (y1 + i * t1).ToString(), VAL[i]); }

                    }
                    if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        int LEN = VAL.Length;
                        string h1 = ADDR.Substring(0, 1);
                        if (h1 == "M" || h1 == "D")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < LEN; i++) { SET_WORD(pid, h1 + (y1 + i * t1).ToString(), VAL[i]); }
                        }
                        else
                        {
                            int y1 = ADDR.Length > 2 ? Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2), 8) : 0;
                            int t2 = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);
                            for (int i = 0; i < LEN; i++) { SET_WORD(pid, h1 + Convert.ToString(y1 + i * 2, 8) + t2, VAL[i]); }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        int LEN = VAL.Length;
                        string h1 = ADDR.Substring(0, 1);
                        if (h1 == "M" || h1 == "D")
                        {
                            int t1 = h1 == "M" ? 16 : 1;
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            for (int i = 0; i < LEN; i++) { SET_WORD(pid, h1 + (y1 + i * t1).ToString(), VAL[i]); }
                        }
                        else
                        {
                            int y1 = ADDR.Length <= 2 ? 0 : Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 2), 16);
                            int t2 = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 16);
                            for (int i = 0; i < LEN; i++) { SET_WORD(pid, h1 + ((y1 + i) * 16 + t2).ToString("X"), VAL[i]); }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (ADDR.Substring(0, 2) == "DB")
                        {
                            string[] v1 = ADDR.Split('.');
                            int LEN = VAL.Length;
                            int y1 = Convert.ToInt32(v1[1]);
                            int y2 = 0;
                            for (int i = 0; i < LEN; i++)
                            {
                                y2 = y1 + i * 2;
                                SET_WORD(pid, v1[0] + "." + y2.ToString(), VAL[i]);
                            }
                        }
                        else
                        {
                            int LEN = VAL.Length;
                            string h1 = ADDR.Substring(0, 1);
                            int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            int y2 = 0;
                            for (int i = 0; i < LEN; i++)
                            {
                                y2 = y1 + i * 2;
                                SET_WORD(pid, h1 + y2.ToString(), VAL[i]);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(e.ToString() + "," + ADDR, CONFIG.GEV("SET_WORDs")); new PClass().WErrTxt("SET_Wds"); }
        }
        public static void SET_INT16(int pid, string ADDR, Int16 VAL)
        {
            lock (LockSET_INT16) { SET_WORD(pid, ADDR, (UInt16)VAL); }
        }
        public static void SET_INT32(int pid, string ADDR, Int32 VAL)
        {
            lock (LockSET_INT32) { SET_DWORD(pid, ADDR, (uint)VAL); }
        }
        public static void SET_INT64(int pid, string ADDR, Int64 VAL)
        {
            lock (LockSET_INT64) { SET_LWORD(pid, ADDR, (UInt64)VAL); }
        }
        public static void SET_F32(int pid, string ADDR, float VAL)
        {
            lock (LockSET_F32)
            {
                string rval = VAL.ToString();
                string[] val = rval.Split('.');
                int.TryParse(rval.Replace(".", ""), out int v);
                SET_DWORD(pid, ADDR, (uint)new DCON().FloatFormatInt32((uint)v, (uint)(val.Length == 2 ? val[1].Length : 0)));
            }
        }
        public static void SET_WORD(int pid, string ADDR, ushort VAL)
        {
            try
            {
                lock (LockSET_Wd)
                {
                    if (ADDR.Length > 1 && ADDR.Substring(0, 1) == "U")
                    {
                        if (UInt16.TryParse(ADDR.Substring(1, ADDR.Length - 1), out UInt16 wd))
                        {
                            UR[pid, wd] = VAL;
                            IS_UR_UP[pid] = true;
                        }
                        return;
                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        PControl.OPCDA[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        CIPs.SET_WORD(pid, ADDR, VAL); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        PControl.MQTTC[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                    {
                        switch (ADDR.Substring(0, 1) == "U" ? ADDR.Substring(0, 1) : ADDR.Substring(0, 2))
                        {
                            case "WX":
                                WX[pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2))] = VAL;
                                break;
                            case "WY":
                                WY[pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2))] = VAL;
                                break;
                            case "WR":
                                WR[pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2))] = VAL;
                                break;
                            case "DT":
                                DT[pid, Convert.ToUInt16(ADDR.Substring(2, ADDR.Length - 2))] = VAL;
                                break;
                            case "U":
                                UR[pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1))] = VAL;
                                IS_UR_UP[pid] = true;
                                break;
                        }
                        return;
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        new MREG().SET_Wd(pid, ADDR, VAL);
                    }
                    if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                    {
                        ADDR.Replace("I", "").Replace("Q", "");
                        string h1 = ADDR.Substring(0, 1);
                        if (int.TryParse(h1 == "W" || h1 == "D" || h1 == "U" ? ADDR.Substring(1, ADDR.Length - 1) : ADDR, out int wd))
                        {
                            if (h1 != "W" && h1 != "D" && h1 != "U") { h1 = ""; }
                            switch (h1)
                            {
                                case "":
                                    WY[pid, wd] = VAL;
                                    break;
                                case "W":
                                    WR[pid, wd] = VAL;
                                    break;
                                case "D":
                                    DT[pid, wd] = VAL;
                                    break;
                                case "U":
                                    UR[pid, wd] = VAL;
                                    IS_UR_UP[pid] = true;
                                    break;
                            }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                    {
                        int S1 = 0;
                        int T1 = 0;
                        string R1 = "";
                        if (ADDR.Substring(0, 1) == "R")
                        {
                            string v1 = ADDR.Substring(1, ADDR.Length - 1);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = Convert.ToInt32(v1.Substring(v1.Length - 2, 2));
                                R1 = "R";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "MR")
                        {
                            string v1 = ADDR.Substring(2, ADDR.Length - 2);
                            if (int.TryParse(v1, out int a1))
                            {
                                v1 = v1.PadLeft(3, '0');
                                S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                T1 = Convert.ToInt32(v1.Substring(v1.Length - 2, 2));
                                R1 = "MR";
                            }
                        }
                        if (ADDR.Substring(0, 2) == "DM")
                        {
                            if (int.TryParse(ADDR.Substring(2, ADDR.Length - 2), out int a1)) { S1 = a1; R1 = "DM"; }
                        }
                        if (ADDR.Substring(0, 1) == "U")
                        {
                            if (int.TryParse(ADDR.Substring(1, ADDR.Length - 1), out int a1)) { S1 = a1; R1 = "U"; }
                        }
                        uint wd = 0;
                        switch (R1)
                        {
                            case "R":
                                wd = ((uint)WY[pid, S1 + 1] << 16) + WY[pid, S1];
                                wd = (uint)((0xffff << T1 ^ 0xffffffff) & (long)wd | (uint)(VAL << T1));
                                WY[pid, S1] = (ushort)(wd & 0xffff);
                                WY[pid, S1 + 1] = (ushort)((wd >> 16) & 0xffff);
                                break;
                            case "MR":
                                wd = ((uint)WR[pid, S1 + 1] << 16) + WR[pid, S1];
                                wd = (uint)((0xffff << T1 ^ 0xffffffff) & (long)wd | (uint)(VAL << T1));
                                WR[pid, S1] = (ushort)(wd & 0xffff);
                                WR[pid, S1 + 1] = (ushort)((wd >> 16) & 0xffff);
                                break;
                            case "DM":
                                DT[pid, S1] = VAL;
                                break;
                            case "U":
                                UR[pid, S1] = VAL;
                                IS_UR_UP[pid] = true;
                                break;
                            default:
                                return;
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                    {
                        string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                        if (int.TryParse(v1[0], out int wel) && v1.Length == 1)
                        {
                            switch (ADDR.Substring(0, 1))
                            {
                                case "X":
                                    WX[pid, wel] = VAL;
                                    break;
                                case "Y":
                                    WY[pid, wel] = VAL;
                                    break;
                                case "M":
                                    {
                                        UInt16 wo = (UInt16)(Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1)) % 16);
                                        uint w1 = Convert.ToUInt32(Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1)) - wo);
                                        uint w2 = GET_DWORD(pid, "M" + (w1 * 10));
                                        w2 = (uint)((0xffff << wo ^ 0xffffffff) & (long)w2 | (uint)(VAL << wo));
                                        w1 = Convert.ToUInt32(Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1)) / 16);
                                        WR[pid, (int)w1] = (byte)(w2 & 0xffff);
                                        WR[pid, (int)w1 + 1] = (byte)((w2 >> 16) & 0xffff);
                                    }
                                    break;
                                case "D":
                                    DT[pid, wel] = VAL;
                                    break;
                                case "U":
                                    UR[pid, wel] = VAL;
                                    IS_UR_UP[pid] = true;
                                    break;
                            }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                        int t1 = 0;
                        int t2 = 0;
                        uint t3 = 0;
                        if (int.TryParse(v1[0], out int wel) && v1.Length == 1)
                        {
                            switch (ADDR.Substring(0, 1))
                            {
                                case "X":
                                    if (new MARP().Is8Hex(ADDR.Substring(1, ADDR.Length - 2)) && new MARP().Is8Hex(ADDR.Substring(ADDR.Length - 1, 1)))
                                    {
                                        t1 = v1[0].Length > 1 ? Convert.ToInt32(v1[0].Substring(0, v1[0].Length - 1), 8) : 0;
                                        t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 8);
                                        if (t2 == 0)
                                        {
                                            IB[pid, t1] = (byte)(VAL & 0xff);
                                            IB[pid, t1 + 1] = (byte)((VAL >> 8) & 0xff);
                                        }
                                        else
                                        {
                                            t3 = (uint)GI(pid, t1 + 2) << 16;
                                            t3 = t3 + ((uint)GI(pid, t1 + 1) << 8) + GI(pid, t1);
                                            t3 = (uint)((0xffff << t2 ^ 0xffffffff) & (long)t3 | (uint)(VAL << t2));
                                            IB[pid, t1] = (byte)(t3 & 0xff);
                                            IB[pid, t1 + 1] = (byte)((t3 >> 8) & 0xff);
                                            IB[pid, t1 + 2] = (byte)((t3 >> 16) & 0xff);
                                        }
                                    }
                                    break;
                                case "Y":
                                    if (new MARP().Is8Hex(ADDR.Substring(1, ADDR.Length - 2)) && new MARP().Is8Hex(ADDR.Substring(ADDR.Length - 1, 1)))
                                    {
                                        t1 = v1[0].Length > 1 ? Convert.ToInt32(v1[0].Substring(0, v1[0].Length - 1), 8) : 0;
                                        t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 8);
                                        if (t2 == 0)
                                        {
                                            QB[pid, t1] = (byte)(VAL & 0xff);
                                            QB[pid, t1 + 1] = (byte)((VAL >> 8) & 0xff);
                                        }
                                        else
                                        {
                                            t3 = (uint)GQ(pid, t1 + 2) << 16;
                                            t3 = t3 + ((uint)GQ(pid, t1 + 1) << 8) + GQ(pid, t1);
                                            t3 = (uint)((0xffff << t2 ^ 0xffffffff) & (long)t3 | (uint)(VAL << t2));
                                            QB[pid, t1] = (byte)(t3 & 0xff);
                                            QB[pid, t1 + 1] = (byte)((t3 >> 8) & 0xff);
                                            QB[pid, t1 + 2] = (byte)((t3 >> 16) & 0xff);
                                        }
                                    }
                                    break;
                                case "M":
                                    if (PControl.PNA[pid].IndexOf("_3E") > -1)
                                    {
                                        t2 = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1)) % 16;
                                        t1 = Convert.ToInt32(Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1)) / 16);
                                        t3 = GET_DWORD(pid, "M" + (t1 * 16));
                                        t3 = (uint)((0xffff << t2 ^ 0xffffffff) & (long)t3 | (uint)(VAL << t2));
                                        WR[pid, t1] = (ushort)(t3 & 0xffff);
                                        WR[pid, t1 + 1] = (ushort)((t3 >> 16) & 0xffff);
                                    }
                                    else
                                    {
                                        t2 = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1)) % 16;
                                        t1 = Convert.ToInt32(Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1)) / 16);
                                        if (t2 == 0) { WR[pid, t1] = VAL; }
                                        else
                                        {
                                            t3 = GR(pid, t1) + ((uint)GR(pid, t1 + 1) << 16);
                                            t3 = (uint)((0xffff << t2 ^ 0xffffffff) & (long)t3 | (uint)(VAL << t2));
                                            WR[pid, t1] = (ushort)(t3 & 0xffff);
                                            WR[pid, t1 + 1] = (ushort)((t3 >> 16) & 0xffff);
                                        }
                                    }
                                    break;
                                case "D":
                                    DT[pid, wel] = VAL;
                                    break;
                                case "U":
                                    UR[pid, wel] = VAL;
                                    IS_UR_UP[pid] = true;
                                    break;
                            }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                    {
                        string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                        UInt32 t1 = 0;
                        int t2 = 0;
                        UInt32 t3 = 0;
                        if (v1.Length == 1)
                        {
                            switch (ADDR.Substring(0, 1))
                            {
                                case "X":
                                    if (new MARP().Is16Hex(v1[0]))
                                    {
                                        t1 = ADDR.Length > 2 ? Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                                        t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                                        if (t2 != 0)
                                        {
                                            t3 = GX(pid, (int)(t1)) + ((uint)GX(pid, (int)(t1 + 1)) << 16);
                                            t3 = (uint)((0xffff << t2 ^ 0xffffffff) & (long)t3 | (uint)(VAL << t2));
                                            WX[pid, (int)(t1)] = (ushort)(t3 & 0xffff);
                                            WX[pid, (int)(t1 + 1)] = (ushort)((t3 >> 16) & 0xffff);
                                        }
                                        else { WX[pid, (int)(t1)] = VAL; }
                                    }
                                    break;
                                case "Y":
                                    if (new MARP().Is16Hex(v1[0]))
                                    {
                                        t1 = ADDR.Length > 2 ? Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 2), 16) : 0;
                                        t2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                                        if (t2 != 0)
                                        {
                                            t3 = GY(pid, (int)(t1)) + ((uint)GY(pid, (int)(t1 + 1)) << 16);
                                            t3 = (uint)((0xffff << t2 ^ 0xffffffff) & (long)t3 | (uint)(VAL << t2));
                                            WY[pid, (int)(t1)] = (ushort)(t3 & 0xffff);
                                            WY[pid, (int)(t1 + 1)] = (ushort)((t3 >> 16) & 0xffff);
                                        }
                                        else { WY[pid, (int)(t1)] = VAL; }
                                    }
                                    break;
                                case "M":
                                    t2 = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 1)) % 16;
                                    t1 = Convert.ToUInt32(Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1)) / 16);
                                    t3 = GET_DWORD(pid, "M" + (t1 * 16));
                                    t3 = (uint)((0xffff << t2 ^ 0xffffffff) & (long)t3 | (uint)(VAL << t2));
                                    WR[pid, (int)(t1)] = (ushort)(t3 & 0xffff);
                                    WR[pid, (int)(t1 + 1)] = (ushort)((t3 >> 16) & 0xffff);
                                    break;
                                case "D":
                                    int.TryParse(v1[0], out int wdd);
                                    DT[pid, wdd] = VAL;
                                    break;
                                case "U":
                                    int.TryParse(v1[0], out int wdd1);
                                    UR[pid, wdd1] = VAL;
                                    IS_UR_UP[pid] = true;
                                    break;
                            }
                        }
                    }
                    if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (ADDR.Substring(0, 2) == "DB")
                        {
                            string[] v1 = ADDR.Split('.');
                            int wd = Convert.ToInt32(v1[1]);
                            SET_BYTE(pid, v1[0] + "." + (wd + 0), (byte)(VAL >> 8));
                            SET_BYTE(pid, v1[0] + "." + (wd + 1), (byte)VAL);
                        }
                        else
                        {
                            int wd = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                            switch (ADDR.Substring(0, 1))
                            {
                                case "I":
                                    IB[pid, wd] = (byte)(VAL >> 8);
                                    IB[pid, wd + 1] = (byte)VAL;
                                    break;
                                case "Q":
                                    QB[pid, wd] = (byte)(VAL >> 8);
                                    QB[pid, wd + 1] = (byte)VAL;
                                    break;
                                case "M":
                                    MB[pid, wd] = (byte)(VAL >> 8);
                                    MB[pid, wd + 1] = (byte)VAL;
                                    break;
                                case "V":
                                    VB[pid, wd] = (byte)(VAL >> 8);
                                    VB[pid, wd + 1] = (byte)VAL;
                                    break;
                                case "U":
                                    UB[pid, wd] = (byte)(VAL >> 8);
                                    UB[pid, wd + 1] = (byte)VAL;
                                    IS_UR_UP[pid] = true;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("SET_Wd:" + ADDR); }
        }
        public static void SET_BYTE(int pid, string ADDR, byte VAL)
        {
            try
            {
                lock (LockSET_Wb)
                {
                    if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        PControl.OPCDA[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        CIPs.SET_BYTE(pid, ADDR, VAL); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        PControl.MQTTC[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                    {
                        string h1 = ADDR.Substring(0, 1);
                        if (ADDR.Length == 2) { ADDR = h1 + "0" + ADDR.Substring(1, 1); }
                        int t1 = Convert.ToInt32(ADDR.Substring(1, ADDR.Length - 2));
                        switch (h1)
                        {
                            case "X":
                                IB[pid, t1] = VAL;
                                break;
                            case "Y":
                                QB[pid, t1] = VAL;
                                break;
                        }
                        return;
                    }
                    else if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (ADDR.Substring(0, 2) == "DB")
                        {
                            int el = db.Count;
                            for (int j = el; j < pid + 1; j++)
                            {
                                db.Add(new List<List<Byte>>());
                                db_.Add(new List<List<Byte>>());
                            }
                            el = db[pid].Count;
                            string[] t1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                            int y1 = Convert.ToInt32(t1[0]);
                            for (int j = el; j < y1 + 1; j++)
                            {
                                db[pid].Add(new List<Byte>());
                                db_[pid].Add(new List<Byte>());
                            }
                            int y2 = Convert.ToInt32(t1[1]);
                            for (int j = db[pid][y1].Count; j < y2 + 1; j++)
                            {
                                db[pid][y1].Add(0);
                                db_[pid][y1].Add(0);
                            }
                            if (db_[pid][y1][y2] == 0) { db_[pid][y1][y2] = 1; AFH[pid] = true; }
                            db[pid][y1][y2] = VAL;
                        }
                        switch (ADDR.Substring(0, 1))
                        {
                            case "I":
                                IB[pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1))] = VAL;
                                break;
                            case "Q":
                                QB[pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1))] = VAL;
                                break;
                            case "M":
                                MB[pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1))] = VAL;
                                break;
                            case "V":
                                VB[pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1))] = VAL;
                                break;
                            case "U":
                                UB[pid, Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1))] = VAL;
                                IS_UR_UP[pid] = true;
                                break;
                        }
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(e.ToString(), CONFIG.GEV("SET_BYTE"));new PClass().WErrTxt("SET_Wd"); }
        }
        public static void SET_BYTEs(int pid, string ADDR, byte[] VAL)
        {
            try
            {
                lock (LockSET_Wbs)
                {
                    if (PControl.PNA[pid].IndexOf("SIEMENS") == -1) { return; }
                    int LEN = VAL.Length;
                    if (ADDR.Substring(0, 2) == "DB")
                    {
                        string[] v1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                        if (v1.Length == 2)
                        {
                            int y1 = Convert.ToUInt16(v1[1]);
                            int y2 = 0;
                            for (int i = 0; i < LEN; i++)
                            {
                                y2 = y1 + i;
                                SET_BYTE(pid, "DB" + v1[0] + "." + y2.ToString(), VAL[i]);
                            }
                        }
                    }
                    else
                    {
                        string h1 = ADDR.Substring(0, 1);
                        int y1 = Convert.ToUInt16(ADDR.Substring(1, ADDR.Length - 1));
                        int y2 = 0;
                        for (int i = 0; i < LEN; i++)
                        {
                            y2 = y1 + i;
                            SET_BYTE(pid, h1 + y2.ToString(), VAL[i]);
                        }
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(e.ToString(), CONFIG.GEV("SET_BYTEs")); new PClass().WErrTxt("SET_Wds"); }
        }
        public static void SET_BIT(int pid, string ADDR, ushort VAL)
        {
            try
            {
                lock (LockSET_Bit)
                {
                    if (ADDR.Length > 1 && ADDR.Substring(0, 1) == "U")
                    {
                        string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                        if (UInt16.TryParse(v1[0], out ushort y1) && v1.Length == 2 && new MARP().Is16Hex(v1[1]))
                        {
                            int y2 = Convert.ToByte(v1[1], 16);
                            if (VAL == 0)
                            {
                                UR[pid, y1] &= (ushort)((1 << y2) ^ 0xffff);
                            }
                            else
                            {
                                UR[pid, y1] |= (ushort)(1 << y2);
                            }
                            IS_UR_UP[pid] = true;
                        }
                    }
                    else if (PControl.PNA[pid].IndexOf("OPC") > -1 && PControl.OPCDA[pid] != null)
                    {
                        PControl.OPCDA[pid].SET_VAL(ADDR, VAL.ToString()); return;
                    }
                    else if (PControl.PNA[pid].IndexOf("CIP") > -1 && PControl.ECIP[pid] != null)
                    {
                        CIPs.SET_BIT(pid, ADDR, VAL); return ;
                    }
                    else if (PControl.PNA[pid].IndexOf("MQTT") > -1 && PControl.MQTTC[pid] != null)
                    {
                        PControl.MQTTC[pid].SET_VAL(ADDR, VAL.ToString()); return ;
                    }
                    else
                    {
                        string h1 = "";
                        if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
                        {
                            UInt16 wd = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 16);
                            switch (ADDR.Substring(0, 2) == "DT" ? ADDR.Substring(0, 2) : ADDR.Substring(0, 1))
                            {
                                case "X":
                                    h1 = "WX" + ADDR.Substring(1, ADDR.Length - 2);
                                    break;
                                case "Y":
                                    h1 = "WY" + ADDR.Substring(1, ADDR.Length - 2);
                                    break;
                                case "R":
                                    h1 = "WR" + ADDR.Substring(1, ADDR.Length - 2);
                                    break;
                                case "DT":
                                    if (ADDR.Length > 4) { h1 = "DT" + ADDR.Substring(2, ADDR.Length - 4); }
                                    else { return; }
                                    break;
                                case "U":
                                    if (ADDR.Length > 3) { h1 = "U" + ADDR.Substring(1, ADDR.Length - 3); }
                                    else { return; }
                                    break;
                                default:
                                    return;
                            }
                            if (VAL == 0) { SET_WORD(pid, h1, (UInt16)(GET_WORD(pid, h1) & (~(1 << wd)))); }
                            else { SET_WORD(pid, h1, (UInt16)(GET_WORD(pid, h1) | (1 << wd))); }

                        }
                        if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                        {
                            new MREG().SET_Bit(pid, ADDR, VAL);
                        }
                        if (PControl.PNA[pid].IndexOf("OMRON") > -1)
                        {
                            ADDR.Replace("I", "").Replace("Q", "");
                            string[] v1 = ADDR.Split('.');
                            string h2 = ADDR.Substring(0, 1);
                            if (h2 == "W" || h2 == "D" || h2 == "U")
                            {
                                string h1t = v1[0].Substring(1, ADDR.Length - 1);
                            }
                            if (int.TryParse(v1[0], out int v2) && v1.Length == 2)
                            {
                                int h1i = Convert.ToInt32(v1[1]);
                                if (VAL == 0) { SET_WORD(pid, v1[0], (UInt16)(GET_WORD(pid, v1[0]) & (~(1 << h1i)))); }
                                else { SET_WORD(pid, v1[0], (UInt16)(GET_WORD(pid, v1[0]) | (1 << h1i))); }
                            }
                        }
                        if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
                        {
                            int S1 = 0;
                            int S2 = 0;
                            string R1 = "";
                            if (ADDR.Substring(0, 1) == "R")
                            {
                                string v1 = ADDR.Substring(1, ADDR.Length - 1);
                                if (int.TryParse(v1, out int a1))
                                {
                                    v1 = v1.PadLeft(3, '0');
                                    S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                    S2 = Convert.ToInt32(v1.Substring(v1.Length - 2, 2));
                                    R1 = "R";
                                }
                            }
                            if (ADDR.Substring(0, 2) == "MR")
                            {
                                string v1 = ADDR.Substring(2, ADDR.Length - 2);
                                if (int.TryParse(v1, out int a1))
                                {
                                    v1 = v1.PadLeft(3, '0');
                                    S1 = Convert.ToInt32(v1.Substring(0, v1.Length - 2));
                                    S2 = Convert.ToInt32(v1.Substring(v1.Length - 2, 2));
                                    R1 = "MR";
                                }
                            }
                            if (ADDR.Substring(0, 2) == "DM")
                            {
                                string[] v1 = ADDR.Substring(2, ADDR.Length - 2).Split('.');
                                if (int.TryParse(v1[0], out int a1) && v1.Length == 2)
                                {
                                    { S1 = a1; }
                                    if (int.TryParse(v1[1], out a1))
                                    {
                                        S2 = a1;
                                        R1 = "DM";
                                    }
                                }
                            }
                            if (ADDR.Substring(0, 1) == "U")
                            {
                                string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                                if (int.TryParse(v1[0], out int a1) && v1.Length == 2)
                                {
                                    { S1 = a1; }
                                    if (int.TryParse(v1[1], out a1))
                                    {
                                        S2 = a1;
                                        R1 = "U";
                                    }
                                }
                            }
                            if (R1 == "U" || R1 == "DM")
                            {
                                if (VAL == 0) { SET_WORD(pid, R1 + S1, (UInt16)(GET_WORD(pid, R1 + S1) & (~(1 << S2)))); }
                                else { SET_WORD(pid, R1 + S1, (UInt16)(GET_WORD(pid, R1 + S1) | (1 << S2))); }
                            }
                            if (R1 == "MR" || R1 == "R")
                            {
                                if (VAL == 0) { SET_WORD(pid, ADDR, (UInt16)((GET_WORD(pid, ADDR)) & (~1))); }
                                else { SET_WORD(pid, ADDR, (UInt16)(GET_WORD(pid, ADDR) | 1)); }
                            }
                        }
                        if (PControl.PNA[pid].IndexOf("DELTA_AX") > -1)
                        {
                            string[] v1 = ADDR.Split('.');
                            if (v1.Length == 2)
                            {
                                if (v1[0].Substring(0, 1) != "M")
                                {
                                    UInt16 wde = Convert.ToUInt16(v1[1]);
                                    if (VAL == 0) { SET_WORD(pid, v1[0], (UInt16)(GET_WORD(pid, v1[0]) & (~(1 << wde)))); }
                                    else { SET_WORD(pid, v1[0], (UInt16)(GET_WORD(pid, v1[0]) | (1 << wde))); }
                                }
                            }
                            else if (v1[0].Substring(0, 1) == "M")
                            {
                                UInt16 wo = (UInt16)(Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1)) % 16);
                                uint w1 = Convert.ToUInt32(Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1)) - wo);
                                uint w2 = GET_WORD(pid, ADDR);
                                if (VAL == 1) { w2 = w2 | 1; }
                                else { w2 = w2 & 0xfffe; }
                                SET_WORD(pid, ADDR, (UInt16)w2);
                            }
                        }
                        if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
                        {
                            string h2 = ADDR.Substring(0, 1);
                            if (ADDR.Length == 2) { ADDR = h2 + "0" + ADDR.Substring(1, 1); }
                            string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                            uint w1 = 0;
                            int w2 = 0;
                            uint w3 = 0;
                            if (int.TryParse(v1[0], out int wdi) && v1.Length == 1)
                            {
                                switch (h2)
                                {
                                    case "X":
                                        w1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 2), 8);
                                        w2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 8);
                                        w3 = GET_WORD(pid, "X" + Convert.ToString(w1, 8) + "0");
                                        if (VAL == 1) { w3 = w3 |= (uint)(1 << w2); }
                                        else { w3 = w3 &= (uint)(~(1 << w2)); }
                                        w3 = (uint)((1 << w2 ^ 0xffff) & (long)w3 | (uint)(VAL << w2));
                                        SET_WORD(pid, "X" + Convert.ToString(w1, 8) + "0", (UInt16)w3);
                                        break;
                                    case "Y":
                                        w1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 2), 8);
                                        w2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 8);
                                        w3 = GET_WORD(pid, "Y" + Convert.ToString(w1, 8) + "0");
                                        if (VAL == 1) { w3 |= (uint)(1 << w2); }
                                        else { w3 &= (uint)(~(1 << w2)); }
                                        w3 = (uint)((1 << w2 ^ 0xffff) & (long)w3 | (uint)(VAL << w2));
                                        SET_WORD(pid, "Y" + Convert.ToString(w1, 8) + "0", (UInt16)w3);
                                        break;
                                    case "M":
                                        w2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1)) % 16;
                                        w1 = Convert.ToUInt32(Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1)) - w2);
                                        w3 = GET_WORD(pid, ADDR);
                                        if (VAL == 1) { w3 |= 1; }
                                        else { w3 &= 0xfffe; }
                                        SET_WORD(pid, ADDR, (UInt16)w3);
                                        break;
                                    case "D":
                                        w2 = Convert.ToInt32(v1[1]);
                                        w1 = Convert.ToUInt32(v1[0]);
                                        w3 = GET_WORD(pid, "D" + v1[0]);
                                        if (VAL == 1) { w3 |= 1; }
                                        else { w3 &= 0xfffe; }
                                        SET_WORD(pid, "D" + v1[0], (UInt16)w3);
                                        break;

                                    case "U":
                                        w2 = Convert.ToInt32(v1[1]);
                                        w1 = Convert.ToUInt32(v1[0]);
                                        w3 = GET_WORD(pid, "U" + v1[0]);
                                        if (VAL == 1) { w3 |= 1; }
                                        else { w3 &= 0xfffe; }
                                        SET_WORD(pid, "U" + v1[0], (UInt16)w3);
                                        IS_UR_UP[pid] = true;
                                        break;
                                }
                            }
                        }
                        if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
                        {
                            string h2 = ADDR.Substring(0, 1);
                            if (ADDR.Length == 2) { ADDR = h2 + "0" + ADDR.Substring(1, 1); }
                            string[] v1 = ADDR.Substring(1, ADDR.Length - 1).Split('.');
                            uint w1 = 0;
                            int w2 = 0;
                            uint w3 = 0;
                            if (v1.Length == 1)
                            {
                                switch (ADDR.Substring(0, 1))
                                {
                                    case "X":
                                        w1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 2), 16);
                                        w2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                                        w3 = GET_WORD(pid, "X" + (w1 * 16).ToString("X"));
                                        if (VAL == 1) { w3 = w3 |= (uint)(1 << w2); }
                                        else { w3 = w3 &= (uint)(~(1 << w2)); }
                                        w3 = (uint)((1 << w2 ^ 0xffff) & (long)w3 | (uint)(VAL << w2));
                                        SET_WORD(pid, "X" + (w1 * 16).ToString("X"), (UInt16)w3);
                                        break;
                                    case "Y":
                                        w1 = Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 2), 16);
                                        w2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1), 16);
                                        w3 = GET_WORD(pid, "Y" + (w1 * 16).ToString("X"));
                                        if (VAL == 1) { w3 |= (uint)(1 << w2); }
                                        else { w3 &= (uint)(~(1 << w2)); }
                                        w3 = (uint)((1 << w2 ^ 0xffff) & (long)w3 | (uint)(VAL << w2));
                                        SET_WORD(pid, "Y" + (w1 * 16).ToString("X"), (UInt16)w3);
                                        break;
                                    case "M":
                                        w2 = Convert.ToInt32(ADDR.Substring(ADDR.Length - 1, 1)) % 16;
                                        w1 = Convert.ToUInt32(Convert.ToUInt32(ADDR.Substring(1, ADDR.Length - 1)) - w2);
                                        w3 = GET_WORD(pid, ADDR);
                                        if (VAL == 1) { w3 |= 1; }
                                        else { w3 &= 0xfffe; }
                                        SET_WORD(pid, ADDR, (UInt16)w3);
                                        break;
                                    case "D":
                                        if (v1.Length == 2)
                                        {
                                            w2 = Convert.ToInt32(v1[1]);
                                            w1 = Convert.ToUInt32(v1[0], 16);
                                            w3 = GET_WORD(pid, "D" + v1[0]);
                                            if (VAL == 1) { w3 |= 1; }
                                            else { w3 &= 0xfffe; }
                                            SET_WORD(pid, "D" + v1[0], (UInt16)w3);
                                        }
                                        break;

                                    case "U":
                                        if (v1.Length == 2)
                                        {
                                            w2 = Convert.ToInt32(v1[1]);
                                            w1 = Convert.ToUInt32(v1[0], 16);
                                            w3 = GET_WORD(pid, "U" + v1[0]);
                                            if (VAL == 1) { w3 |= 1; }
                                            else { w3 &= 0xfffe; }
                                            SET_WORD(pid, "U" + v1[0], (UInt16)w3);
                                            IS_UR_UP[pid] = true;
                                        }
                                        break;
                                }
                            }
                        }
                        if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                        {
                            UInt16 wd = Convert.ToUInt16(ADDR.Substring(ADDR.Length - 1, 1), 8);
                            switch (ADDR.Substring(0, 1))
                            {
                                case "I":
                                    h1 = "I" + ADDR.Substring(1, ADDR.Length - 3);
                                    break;
                                case "Q":
                                    h1 = "Q" + ADDR.Substring(1, ADDR.Length - 3);
                                    break;
                                case "M":
                                    h1 = "M" + ADDR.Substring(1, ADDR.Length - 3);
                                    break;
                                case "V":
                                    h1 = "V" + ADDR.Substring(1, ADDR.Length - 3);
                                    break;
                                case "U":
                                    h1 = "U" + ADDR.Substring(1, ADDR.Length - 3);
                                    break;
                            }
                            if (ADDR.Substring(0, 2) == "DB")
                            {
                                string[] v1 = ADDR.Split('.');
                                h1 = v1[0] + "." + v1[1];
                            }
                            if (VAL == 0) { SET_BYTE(pid, h1, (byte)(GET_BYTE(pid, h1) & ((1 << wd) ^ 0xff))); }
                            else { SET_BYTE(pid, h1, (byte)(GET_BYTE(pid, h1) | (1 << wd))); }
                        }
                    }
                }
            }
            catch (Exception) { new PClass().WErrTxt("SET_Bit"); }
        }
        public static void SEND_BIT(int pid, string ADDR, ushort VAL) { new DCON().SendValue(pid, ADDR, "BIT", VAL.ToString()); }
        public static void SEND_INT16(int pid, string ADDR, Int16 VAL) { new DCON().SendValue(pid, ADDR, "INT16", VAL.ToString()); }
        public static void SEND_UINT16(int pid, string ADDR, UInt16 VAL) { new DCON().SendValue(pid, ADDR, "UINT16", VAL.ToString()); }
        public static void SEND_INT32(int pid, string ADDR, Int32 VAL) { new DCON().SendValue(pid, ADDR, "INT32", VAL.ToString()); }
        public static void SEND_UINT32(int pid, string ADDR, UInt32 VAL) { new DCON().SendValue(pid, ADDR, "UINT32", VAL.ToString()); }
        public static void SEND_F32(int pid, string ADDR, float VAL) { new DCON().SendValue(pid, ADDR, "F32", VAL.ToString()); }
        public static void SEND_STRING(int pid, string ADDR, string VAL) { new DCON().SendValue(pid, ADDR, "STRING", VAL); }
        public static void SEND_SIEMENS_STRING(int pid, string ADDR, string VAL) { new DCON().SendValue(pid, ADDR, "SIEMENS_STRING", VAL); }
        public static void SEND_LWord(int pid, string ADDR, ulong VAL)
        {
            lock (LockSEND_LWord)
            {
                try
                {
                    if (ADDR.Length > 1 && ADDR.Substring(0, 1) == "U")
                    {
                        ushort.TryParse(ADDR.Substring(1, ADDR.Length - 1), out ushort wd);
                        UR[pid, wd] = (UInt16)VAL;
                        UR[pid, wd + 1] = (UInt16)(VAL >> 16);
                        UR[pid, wd + 2] = (UInt16)(VAL >> 32);
                        UR[pid, wd + 3] = (UInt16)(VAL >> 48);
                        IS_UR_UP[pid] = true;
                        return;
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] {
                    "PANASONIC", "OMRON", "KEYENCE","DELTA_AX","DELTA_DVP","MITSUBISHI_FX","MITSUBISHI_Q"}))
                    {
                        SEND_WDs(pid, ADDR, new ushort[] { (UInt16)VAL, (UInt16)(VAL >> 16), (UInt16)(VAL >> 32), (UInt16)(VAL >> 48) });
                    }
                    if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        MCMD.SEND_LWord(pid, ADDR, VAL);
                    }
                    if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            new SIEMENS().SEND_WDs(pid, ADDR, new ushort[] { (UInt16)(VAL >> 48), (UInt16)(VAL >> 32), (UInt16)(VAL >> 16), (UInt16)(VAL) });
                        }
                        if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            new SIEMENS_S7().SEND_WDs(pid, ADDR, new ushort[] { (UInt16)(VAL >> 48), (UInt16)(VAL >> 32), (UInt16)(VAL >> 16), (UInt16)(VAL) });
                        }
                    }
                }
                catch (Exception) { new PClass().WErrTxt("SEND_DWord"); }
            }
        }
        public static void SEND_DWord(int pid, string ADDR, uint VAL)
        {
            lock (LockSEND_DWord)
            {
                try
                {
                    if (ADDR.Length > 1 && ADDR.Substring(0, 1) == "U")
                    {
                        ushort.TryParse(ADDR.Substring(1, ADDR.Length - 1), out ushort wd);
                        UR[pid, wd] = (UInt16)VAL;
                        UR[pid, wd + 1] = (UInt16)(VAL >> 16);
                        IS_UR_UP[pid] = true;
                        return;
                    }
                    else if (new REG().IndexOfs(PControl.PNA[pid], new string[] {
                    "PANASONIC", "OMRON", "KEYENCE","DELTA_AX","DELTA_DVP","MITSUBISHI_FX","MITSUBISHI_Q"}))
                    {
                        SEND_WDs(pid, ADDR, new ushort[] { (UInt16)VAL, (UInt16)(VAL >> 16) });
                    }
                    if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
                    {
                        MCMD.SEND_DWord(pid, ADDR, VAL);
                    }
                    if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
                    {
                        if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                        {
                            new SIEMENS().SEND_WDs(pid, ADDR, new ushort[] { (UInt16)(VAL >> 16), (UInt16)(VAL) });
                        }
                        if (PControl.PNA[pid].IndexOf("_S7") > -1)
                        {
                            new SIEMENS_S7().SEND_WDs(pid, ADDR, new ushort[] { (UInt16)(VAL >> 16), (UInt16)(VAL) });
                        }
                    }
                }
                catch (Exception) { new PClass().WErrTxt("SEND_DWord"); }
            }
        }
        public static void SEND_WBs(int pid, string ADDR, byte[] VAL)
        {
            if (PControl.PNA[pid].IndexOf("SIEMENS") != -1)
            {
                if (PControl.PNA[pid].IndexOf("_S7") > -1)
                {
                    new SIEMENS_S7().SEND_WBs(pid, ADDR, VAL);
                }
            }
        }
        public static void SEND_AWord(int pid, string ADDR, ushort VAL)
        {
            SEND_WDs(pid, ADDR, new ushort[] { VAL });
        }
        public static void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
            SET_WORDs(pid, ADDR, VAL);

            if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
            {
                new PANASONIC().SEND_WDs(pid, ADDR, VAL);
            }
            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
            {
                new MCMD().SEND_WDs(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("OMRON") > -1)
            {
                new OMRON().SEND_WDs(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
            {
                new KEYENCE().SEND_WDs(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
            {
                new MITSUBISHI_FX().SEND_WDs(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
            {
                new MITSUBISHI_Q().SEND_WDs(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
            {
                if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                {
                    new SIEMENS().SEND_WDs(pid, ADDR, VAL);
                }
                if (PControl.PNA[pid].IndexOf("_S7") > -1)
                {
                    new SIEMENS_S7().SEND_WDs(pid, ADDR, VAL);
                }
            }
        }
        public static void SEND_RDs(int pid, string ADDR, int len)
        {
            if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
            {
                new PANASONIC().SEND_RDs(pid, ADDR, len);
            }
            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
            {
                new MCMD().SEND_RDs(pid, ADDR, len);
            }
            if (PControl.PNA[pid].IndexOf("OMRON") > -1)
            {
                new OMRON().SEND_RDs(pid, ADDR, len);
            }
            if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
            {
                new KEYENCE().SEND_RDs(pid, ADDR, len);
            }
            if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
            {
                new MITSUBISHI_FX().SEND_RDs(pid, ADDR, len);
            }
            if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
            {
                new MITSUBISHI_Q().SEND_RDs(pid, ADDR, len);
            }
            if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
            {
                if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                {
                    new SIEMENS().SEND_RDs(pid, ADDR, len);
                }
                if (PControl.PNA[pid].IndexOf("_S7") > -1)
                {
                    new SIEMENS_S7().SEND_RDs(pid, ADDR, len);
                }
            }
        }

        public static void SEND_WBit(int pid, string ADDR, ushort VAL)
        {

            if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
            {
                new PANASONIC().SEND_WBit(pid, ADDR, VAL);
            }
            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
            {
                new MCMD().SEND_WBit(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("OMRON") > -1)
            {
                new OMRON().SEND_WBit(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
            {
                new KEYENCE().SEND_WBit(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
            {
                new MITSUBISHI_FX().SEND_WBit(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
            {
                new MITSUBISHI_Q().SEND_WBit(pid, ADDR, VAL);
            }
            if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
            {
                if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                {
                    new SIEMENS().SEND_WBit(pid, ADDR, VAL);
                }
                if (PControl.PNA[pid].IndexOf("_S7") > -1)
                {
                    new SIEMENS_S7().SEND_WBit(pid, ADDR, VAL);
                }
            }

        }
        public static void SEND_SET_RB(string ADDR, ushort VAL)
        {
            return;
        }
        public static void RXD_Hand(int pid, string Txt, string C, string R)
        {
            if (PControl.PNA[pid].IndexOf("PANASONIC") > -1)
            {
                new PANASONIC().RXD_Hand(pid, Txt, C, R);
            }
            if (new REG().IndexOfs(PControl.PNA[pid], new string[] { "ANY_MODBUS" }))
            {
                new MCMD().RXD_Hand(pid, Txt, C, R);
            }
            if (PControl.PNA[pid].IndexOf("OMRON") > -1)
            {
                new OMRON().RXD_Hand(pid, Txt, C, R);
            }
            if (PControl.PNA[pid].IndexOf("KEYENCE") > -1)
            {
                new KEYENCE().RXD_Hand(pid, Txt, C, R);
            }
            if (PControl.PNA[pid].IndexOf("MITSUBISHI_FX") > -1 || PControl.PNA[pid].IndexOf("DELTA_DVP") > -1)
            {
                new MITSUBISHI_FX().RXD_Hand(pid, Txt, C, R);
            }
            if (PControl.PNA[pid].IndexOf("MITSUBISHI_Q") > -1)
            {
                new MITSUBISHI_Q().RXD_Hand(pid, Txt, C, R);
            }
            if (PControl.PNA[pid].IndexOf("SIEMENS") > -1)
            {
                if (PControl.PNA[pid].IndexOf("MODBUS") > -1)
                {
                    new SIEMENS().RXD_Hand(pid, Txt, C, R);
                }
                if (PControl.PNA[pid].IndexOf("_S7") > -1)
                {
                    new SIEMENS_S7().RXD_Hand(pid, Txt, C, R);
                }
            }
        }
        #endregion
        #endregion
        #region 方法
        public string ByteToHexTxt(byte[] InBytes) { return ByteToHexTxt(InBytes, InBytes.Length); }
        public string ByteToHexTxt(byte[] InBytes, int len)
        {
            String OutString = "";
            for (int i = 0; i < len; i++)
            {
                OutString += string.Format("{0:X2}", InBytes[i]);
            }
            return OutString;
        }
        public bool IN(string INTXT, string[] STR)
        {
            for (int i = 0; i < STR.Length; i++)
            {
                if (INTXT == STR[i])
                {
                    return true;
                }
            }
            return false;
        }
        public bool IndexOfs(string stxt, string[] ftxt)
        {
            try
            {
                if (stxt != null)
                {
                    for (int i = 0; i < ftxt.Length; i++)
                    {
                        if (stxt.IndexOf(ftxt[i]) > -1)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(stxt + ":" + e.ToString(), CONFIG.GEV("IndexOfs")); }
            return false;
        }
        #endregion
    }
}
