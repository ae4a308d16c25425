/*
 * Loads a variable table from the DATA\VAR.xls workbook into static arrays and resolves names of
 * the form "U:name" to device addresses. It then forwards typed reads, writes and control actions
 * to REG and DCON using the resolved address. LOAD must run first: it groups rows into buckets
 * keyed by pid*256 + name length - 1, stores each bucket's rows contiguously in V and records
 * their start and count in INDEXS. GADDR uses that key to scan a single bucket, and addresses
 * without the "U:" prefix pass through unchanged. VAREDIT splits a "<CF/>" suffix off a name and
 * reads the number after it.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

namespace GARSATEC
{
    /// <summary>
    /// Instances hold no state; every instance method reads the static tables filled by LOAD, so a
    /// new VAR() per call, as in GA, sees the same data.
    /// </summary>
    public class VAR
    {
        //读取变量配置文件VAR.xls
        public static int LEN = 0;
        /// <summary>
        /// Bucket directory: entry [k,0] is the first row of bucket k in V and [k,1] is its row
        /// count. With 12800 entries the key must stay below 12800, e.g. pid 49 with a
        /// 256-character name gives 12799; a larger key throws IndexOutOfRangeException. Buckets
        /// with no rows keep 0,0, so lookups in them find nothing.
        /// </summary>
        public static int[,] INDEXS = new int[128 * 100, 2];
        /// <summary>
        /// Loaded rows with four text columns: column 0 is used as pid, column 1 is matched as the
        /// name and column 2 is returned as the address. It starts empty, so GADDR returns an empty
        /// string for any "U:" name before LOAD.
        /// </summary>
        public static String[,] V = new String[0, 4];

        //配置文件数据调入内存
        public static void LOAD()
        {
            DataTable dt = new DataTable();
            try
            {
                String EXCEL = Application.StartupPath + "\\DATA\\VAR.xls";
                // Without the workbook or OleDb support nothing is read, and V, INDEXS and LEN
                // keep their previous values.
                if (System.IO.File.Exists(EXCEL) && CONFIG.HasOleDb())
                {
                    OleDbDataAdapter da = new OleDbDataAdapter();
                    // Reads the TAB sheet as an Excel 8.0 workbook through OleDb; the start of the
                    // connection string comes from CONFIG.Is64Str().
                    using (OleDbConnection conn = new OleDbConnection(CONFIG.Is64Str() + "Data Source=" + EXCEL + ";Extended Properties=Excel 8.0;"))
                    {
                        conn.Open();
                        OleDbCommand cmd = new OleDbCommand("SELECT * FROM [TAB$]", conn);
                        da.SelectCommand = cmd;
                        da.Fill(dt);
                        conn.Close();
                    }

                    // Temporary bucket strings indexed by the same key as INDEXS. Each one holds
                    // its rows joined by "<E:/>", with fields joined by "<F:/>", so sheet text
                    // containing either marker would split into the wrong fields.
                    String[] QID = new String[128 * 100];

                    int IDX = 0;
                    String TMP = "";
                    String PZF = ""; LEN = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Key is column 0 as an integer times 256, plus name length minus 1, e.g.
                        // pid 1 and name "TEMP" give 256 + 4 - 1 = 259. A non-numeric column 0, or
                        // an empty name with pid 0 (key -1), throws and ends the load in the
                        // catch.
                        IDX = Convert.ToInt32(dt.Rows[i][0]) * 256 + dt.Rows[i][1].ToString().Length - 1;
                        TMP = dt.Rows[i][0].ToString() + "<F:/>" + dt.Rows[i][1].ToString() + "<F:/>" + dt.Rows[i][2].ToString() + "<F:/>" + dt.Rows[i][3].ToString();
                        if (QID[IDX] == null) { QID[IDX] = ""; }
                        // The separator goes only between rows, so a bucket with a single row
                        // contains no "<E:/>".
                        PZF = QID[IDX].Length > 0 ? "<E:/>" : "";
                        QID[IDX] += PZF + TMP;
                        // LEN counts every row, which sizes V exactly because each row lands in
                        // exactly one bucket.
                        LEN++;
                    }

                    V = new String[LEN, 4];
                    int SID = 0, ISIZE = 0, TID = 0;
                    // Walking buckets in key order packs V by key: SID is the next free row, so
                    // the rows of bucket 259 follow all rows with lower keys.
                    for (int i = 0; i < QID.Length; i++)
                    {
                        // A filled bucket holds at least three 5-character field markers, so a
                        // length above 5 simply means the bucket is not empty.
                        if (QID[i] != null && QID[i].Length > 5)
                        {
                            String[] LST = System.Text.RegularExpressions.Regex.Split(QID[i], "<E:/>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            ISIZE = LST.Length;
                            // Records where this bucket starts in V and how many rows it has, the
                            // pair GADDR scans.
                            INDEXS[i, 0] = SID; INDEXS[i, 1] = ISIZE;
                            for (int j = 0; j < ISIZE; j++)
                            {
                                String[] FLD = System.Text.RegularExpressions.Regex.Split(LST[j], "<F:/>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                // Splitting with IgnoreCase also splits on lowercase markers; each
                                // row gives four fields because TMP was built with three "<F:/>"
                                // markers.
                                TID = SID + j; V[TID, 0] = FLD[0]; V[TID, 1] = FLD[1]; V[TID, 2] = FLD[2]; V[TID, 3] = FLD[3];
                            }
                            SID += ISIZE;
                        }
                    }
                }
            }
            catch (Exception e) { MessageBox.Show(e.ToString()); }
        }

        //通用设置变量数据方法
        public void SET_BIT(Int32 pid, String ADDR, UInt16 VAL) { REG.SET_BIT(0, GADDR(pid, ADDR), VAL); }
        /// <summary>
        /// Like SET_BIT above, each setter resolves ADDR through GADDR and passes 0, not pid, as
        /// REG's first argument; pid only selects the variable bucket.
        /// </summary>
        public void SET_WORD(Int32 pid, String ADDR, UInt16 VAL) { REG.SET_WORD(0, GADDR(pid, ADDR), VAL); }
        public void SET_WORDs(Int32 pid, String ADDR, UInt16[] VAL) { REG.SET_WORDs(0, GADDR(pid, ADDR), VAL); }
        public void SET_DWORD(Int32 pid, String ADDR, UInt32 VAL) { REG.SET_DWORD(0, GADDR(pid, ADDR), VAL); }
        public void SET_LWORD(Int32 pid, String ADDR, UInt64 VAL) { REG.SET_LWORD(0, GADDR(pid, ADDR), VAL); }
        public void SET_INT16(Int32 pid, String ADDR, Int16 VAL) { REG.SET_INT16(0, GADDR(pid, ADDR), VAL); }
        public void SET_INT32(Int32 pid, String ADDR, Int32 VAL) { REG.SET_INT32(0, GADDR(pid, ADDR), VAL); }
        public void SET_INT64(Int32 pid, String ADDR, Int64 VAL) { REG.SET_INT64(0, GADDR(pid, ADDR), VAL); }
        public void SET_F32(Int32 pid, String ADDR, float VAL) { REG.SET_F32(0, GADDR(pid, ADDR), VAL); }

        //通用读取变量数据方法
        public UInt16 GET_BIT(Int32 pid, String ADDR) { return REG.GET_BIT(pid, GADDR(pid, ADDR)); }
        /// <summary>
        /// Unlike setters and senders, getters also pass pid to REG as its first argument. The LEN
        /// parameters of the array and string getters are forwarded unchanged and shadow the static
        /// LEN.
        /// </summary>
        public Int16 GET_INT16(Int32 pid, String ADDR) { return REG.GET_INT16(pid, GADDR(pid, ADDR)); }
        public Int32 GET_INT32(Int32 pid, String ADDR) { return REG.GET_INT32(pid, GADDR(pid, ADDR)); }
        public UInt16 GET_UINT16(Int32 pid, String ADDR) { return REG.GET_UINT16(pid, GADDR(pid, ADDR)); }
        public UInt32 GET_UINT32(Int32 pid, String ADDR) { return REG.GET_UINT32(pid, GADDR(pid, ADDR)); }
        public float GET_F32(Int32 pid, String ADDR) { return REG.GET_F32(pid, GADDR(pid, ADDR)); }
        public float[] GET_F32s(Int32 pid, String ADDR, Int32 LEN) { return REG.GET_F32s(pid, GADDR(pid, ADDR), LEN); }
        public String GET_STRING(Int32 pid, String ADDR, Int32 LEN) { return REG.GET_STRING(pid, GADDR(pid, ADDR), LEN); }
        public String GET_SIEMENS_STRING(Int32 pid, String ADDR, Int32 LEN) { return REG.GET_SIEMENS_STRING(pid, GADDR(pid, ADDR), LEN); }
        public Int16[] GET_INT16s(Int32 pid, String ADDR, Int32 LEN) { return REG.GET_INT16s(pid, GADDR(pid, ADDR), LEN); }
        public Int32[] GET_INT32s(Int32 pid, String ADDR, Int32 LEN) { return REG.GET_INT32s(pid, GADDR(pid, ADDR), LEN); }
        public UInt16[] GET_UINT16s(Int32 pid, String ADDR, Int32 LEN) { return REG.GET_UINT16s(pid, GADDR(pid, ADDR), LEN); }
        public UInt32[] GET_UINT32s(Int32 pid, String ADDR, Int32 LEN) { return REG.GET_UINT32s(pid, GADDR(pid, ADDR), LEN); }

        //通用变量控制输出方法
        public void SEND_CTRL(Int32 pid, String ADDR, String MOD, String VSTR) { DCON.Send_Control(0, GADDR(pid, ADDR), MOD, VSTR); }
        /// <summary>
        /// Senders also resolve through GADDR and pass 0 first. SEND_CTRL goes through
        /// DCON.Send_Control, SEND_VAL through a new DCON instance's SendValue, and the rest
        /// through REG.
        /// </summary>
        public void SEND_BIT(Int32 pid, String ADDR, UInt16 VAL) { REG.SEND_BIT(0, GADDR(pid, ADDR), VAL); }
        public void SEND_UINT16(Int32 pid, String ADDR, UInt16 VAL) { REG.SEND_UINT16(0, GADDR(pid, ADDR), VAL); }
        public void SEND_UINT32(Int32 pid, String ADDR, UInt32 VAL) { REG.SEND_UINT32(0, GADDR(pid, ADDR), VAL); }
        public void SEND_INT16(Int32 pid, String ADDR, Int16 VAL) { REG.SEND_INT16(0, GADDR(pid, ADDR), VAL); }
        public void SEND_INT32(Int32 pid, String ADDR, Int32 VAL) { REG.SEND_INT32(0, GADDR(pid, ADDR), VAL); }
        public void SEND_F32(Int32 pid, String ADDR, float VAL) { REG.SEND_F32(0, GADDR(pid, ADDR), VAL); }
        public void SEND_STRING(Int32 pid, String ADDR, String VAL) { REG.SEND_STRING(0, GADDR(pid, ADDR), VAL); }
        public void SEND_SIEMENS_STRING(Int32 pid, String ADDR, String VAL) { REG.SEND_SIEMENS_STRING(0, GADDR(pid, ADDR), VAL); }
        public void SEND_VAL(Int32 pid, String ADDR, String TYPE, String VSTR) { new DCON().SendValue(0, GADDR(pid, ADDR), TYPE, VSTR); }

        //测试代码-输出与读取的参数说明
        public void GA()
        {
            // Sample calls using fixed addresses D0.0 (bit) and D00 (word); running GA runs every
            // write and control call listed and discards all read results. The fourth argument of
            // Send_Control carries the operand, e.g. "1,2,3" for the multi-word write.
            DCON.Send_Control(0, "D0.0", "置位", "");//变量控制函数
            DCON.Send_Control(0, "D0.0", "复位", "");
            DCON.Send_Control(0, "D0.0", "瞬动", "");
            DCON.Send_Control(0, "D0.0", "反转", "");
            DCON.Send_Control(0, "D00", "字加", "1");
            DCON.Send_Control(0, "D00", "字减", "1");
            DCON.Send_Control(0, "D00", "双字加", "1");
            DCON.Send_Control(0, "D00", "双字减", "1");
            DCON.Send_Control(0, "D00", "字写入", "1");
            DCON.Send_Control(0, "D00", "双字写入", "1");
            DCON.Send_Control(0, "D00", "多字写入", "1,2,3");
            DCON.Send_Control(0, "D00", "字符串写入", "HELLO WORLD!");
            REG.SEND_WDs(0, "D00", new UInt16[] { 1, 2, 3 });

            new DCON().SendValue(0, "D0.0", "BIT", "1");//变量赋值函数
            new DCON().SendValue(0, "D00", "INT16", "-1");
            new DCON().SendValue(0, "D00", "INT32", "-1");
            new DCON().SendValue(0, "D00", "UINT16", "1");
            new DCON().SendValue(0, "D00", "UINT32", "1");
            new DCON().SendValue(0, "D00", "F32", "0.1");
            new DCON().SendValue(0, "D00", "STRING", "HELLO WORLD!");
            new DCON().SendValue(0, "D00", "SIEMENS_STRING", "HELLO WORLD!");

            // The VAR wrappers below use the same literal addresses; without a "U:" prefix GADDR
            // returns them unchanged, so these calls reach REG and DCON exactly like the direct
            // calls above.
            new VAR().SET_BIT(0, "D0.0", 1);//变量赋值函数
            new VAR().SET_WORD(0, "D00", 1);
            new VAR().SET_WORDs(0, "D00", new UInt16[] { 1 });
            new VAR().SET_DWORD(0, "D00", 1);
            new VAR().SET_LWORD(0, "D00", 1);
            new VAR().SET_INT16(0, "D00", 1);
            new VAR().SET_INT32(0, "D00", 1);
            new VAR().SET_INT64(0, "D00", 1);
            new VAR().SET_F32(0, "D00", 0.1f);

            new VAR().GET_BIT(0, "D0.0");//变量读取函数
            new VAR().GET_INT16(0, "D00");
            new VAR().GET_INT32(0, "D00");
            new VAR().GET_UINT16(0, "D00");
            new VAR().GET_UINT32(0, "D00");
            new VAR().GET_F32(0, "D00");
            new VAR().GET_F32s(0, "D00",10);
            new VAR().GET_STRING(0, "D00",10);
            new VAR().GET_SIEMENS_STRING(0, "D00", 10);
            new VAR().GET_INT16s(0, "D00",10);
            new VAR().GET_INT32s(0, "D00",10);
            new VAR().GET_UINT16s(0, "D00",10);
            new VAR().GET_UINT32s(0, "D00",10);

            new VAR().SEND_CTRL(0, "D0.0", "置位", "");//变量控制输出函数
            new VAR().SEND_CTRL(0, "D0.0", "复位", "");
            new VAR().SEND_CTRL(0, "D0.0", "瞬动", "");
            new VAR().SEND_CTRL(0, "D0.0", "反转", "");
            new VAR().SEND_CTRL(0, "D00", "字加", "1");
            new VAR().SEND_CTRL(0, "D00", "字减", "1");
            new VAR().SEND_CTRL(0, "D00", "双字加", "1");
            new VAR().SEND_CTRL(0, "D00", "双字减", "1");
            new VAR().SEND_CTRL(0, "D00", "字写入", "1");
            new VAR().SEND_CTRL(0, "D00", "双字写入", "1");
            new VAR().SEND_CTRL(0, "D00", "多字写入", "1,2,3");
            new VAR().SEND_CTRL(0, "D00", "字符串写入", "HELLO WORLD!");
            REG.SEND_WDs(0, "D00", new UInt16[] { 1, 2, 3 });

            new VAR().SEND_BIT(0, "D0.0", 1);//变量数据输出函数
            new VAR().SEND_INT16(0, "D00", 1);
            new VAR().SEND_UINT16(0, "D00", 1);
            new VAR().SEND_INT32(0, "D00", 1);
            new VAR().SEND_UINT32(0, "D00", 1);
            new VAR().SEND_F32(0, "D00", 0.1f);
            new VAR().SEND_STRING(0, "D00", "HELLO WORLD!");
            new VAR().SEND_SIEMENS_STRING(0, "D00", "HELLO WORLD!");

            new VAR().SEND_VAL(0, "D0.0", "BIT", "1");//变量控制赋值输出函数
            new VAR().SEND_VAL(0, "D00", "INT16", "-1");
            new VAR().SEND_VAL(0, "D00", "INT32", "-1");
            new VAR().SEND_VAL(0, "D00", "UINT16", "1");
            new VAR().SEND_VAL(0, "D00", "UINT32", "1");
            new VAR().SEND_VAL(0, "D00", "F32", "0.1");
            new VAR().SEND_VAL(0, "D00", "STRING", "HELLO WORLD!");
            new VAR().SEND_VAL(0, "D00", "SIEMENS_STRING", "HELLO WORLD!");
        }

        //通过变量名（NA）解析对应的换算地址
        public String GADDR(Int32 pid, String NA)
        {
            // Only "U:" names are looked up: for "U:TEMP" with pid 1, VAR is "TEMP" and key 259
            // selects the bucket filled by LOAD. An unmatched name, or an empty bucket, yields ""
            // rather than the input.
            if (NA.Length > 2 && NA[1] == ':' && NA[0] == 'U')
            {
                String VAR = NA.Substring(2, NA.Length - 2);
                // The key must match the formula in LOAD; a pid or name length that pushes it past
                // 12799 throws IndexOutOfRangeException here, and nothing in this method catches
                // it.
                Int32 IDX = pid * 256 + VAR.Length - 1;
                Int32 SST = INDEXS[IDX, 0];
                Int32 SED = SST + INDEXS[IDX, 1]; String ADDR = "";
                // Linear scan of one bucket; if the sheet repeats a name, the first row in sheet
                // order wins.
                for (Int32 i = SST; i < SED; i++) { if (V[i, 1] == VAR) { ADDR = V[i, 2]; break; } }
                return ADDR;
            }
            // Anything else, such as "D00", is treated as an address already.
            return NA;
        }

        //获得变量颜色响应的参数
        public static String GVAR(String NA)
        {
            // Strips the "U:" prefix only when at least two characters follow it, so "U:A" comes
            // back whole, while GADDR would still look up "A".
            if (NA.Length > 3 && NA[1] == ':' && NA[0] == 'U') { return NA.Substring(2, NA.Length - 2); }
            return NA;
        }
    }

    /// <summary>
    /// Splits an editor name of the form text&lt;CF/&gt;number into the text and a numeric PLC
    /// value; the marker matches case-insensitively.
    /// </summary>
    class VAREDIT
    {
        //文本编辑器相关变量编辑器专用方法
        public static String E(Control ctrl, String NA)
        {
            // Too short to carry a suffix, so it is returned untouched and no control is changed.
            if (NA.Length < 3) { return NA; }
            String[] PLCS = System.Text.RegularExpressions.Regex.Split(NA, "<CF/>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            UInt32 PLC = 0;
            // The suffix is applied only if it parses as UInt32, e.g. "U:TEMP<CF/>2" sets PLC to 2
            // and returns "U:TEMP"; text after a second "<CF/>" is ignored.
            if (PLCS.Length > 1 && PLCS[1].Length > 0)
            {
                if (UInt32.TryParse(PLCS[1], out PLC))
                {
                    // The control type is chosen by searching ctrl.ToString(), which for a
                    // WinForms control starts with its full type name; a control that is none of
                    // the five listed types is left as it is.
                    if (ctrl.ToString().IndexOf("GARSATEC.数据显示器") > -1) { ((数据显示器)ctrl).PLC = PLC; }
                    if (ctrl.ToString().IndexOf("GARSATEC.标签") > -1) { ((标签)ctrl).PLC = PLC; }
                    if (ctrl.ToString().IndexOf("GARSATEC.按钮") > -1) { ((按钮)ctrl).PLC = PLC; }
                    if (ctrl.ToString().IndexOf("GARSATEC.图片") > -1) { ((图片)ctrl).PLC = PLC; }
                    if (ctrl.ToString().IndexOf("GARSATEC.滑块") > -1) { ((滑块)ctrl).PLC = PLC; }
                }
            }
            return PLCS[0];
        }

        public static String R(String NA, out UInt32 PLC)
        {
            // 666666 means no suffix: it stays when NA is short, has no "<CF/>", or has an empty
            // suffix such as "U:X<CF/>". A non-numeric suffix makes TryParse set PLC to 0.
            PLC = 666666;
            if (NA.Length < 3) { return NA; }
            String[] PLCS = System.Text.RegularExpressions.Regex.Split(NA, "<CF/>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (PLCS.Length > 1 && PLCS[1].Length > 0) { UInt32.TryParse(PLCS[1], out PLC); }
            return PLCS[0];
        }
    }
}
