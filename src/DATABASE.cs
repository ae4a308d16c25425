/*
 * Moves values between PLC registers and database tables. Insert, Update and Select each follow
 * the same steps. They load the connection's type and string from CONFIG.dbcon, create the file
 * and table when the type is EXCEL or ACCESS, and fill bracketed placeholders in the connection
 * string and WHERE condition. They then build SQL text from the column definitions. Inserts and
 * updates read each column from the registers and queue the command through RTSQL. Select polls
 * RTSQL for one row, and WPLC writes back only the values that differ from what the registers
 * already hold. The URL slots indexed by ID hold the file path found by CreateExcelFile.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Threading;
using System.Windows.Forms;
using GARSATEC;

namespace GARSATEC
{
    public class DATABASE
    {
        /// <summary>
        /// One file path per ID, filled by CreateExcelFile from the Data Source part of the
        /// resolved connection string. With 256 slots, an ID above 255 throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string[] URL = new string[256];
        private string[] OLDDATE = new string[256];


        /// <summary>
        /// Returns the connection string with placeholders filled. A null REPLACE array returns the
        /// input unchanged. Example: with 替换内容 "[X]" and a read value of "17", "Data
        /// Source=C:\d\[X].xls" becomes "Data Source=C:\d\17.xls".
        /// </summary>
        public string UPURL(string 数据库链接, REPLACE[] 替换字符串)
        {
            string dburl = 数据库链接;
            if (替换字符串 != null)
            {
                string addr;
                string newstr;
                int i;
                addr = "";
                for (i = 0; i < 替换字符串.Length; i++)
                {
                    addr = 替换字符串[i].ACT;
                    // Entries whose ACT is empty or one character long are skipped, so their
                    // placeholders stay in the text.
                    if (addr.Length > 1)
                    {
                        newstr = GET_FNA.GET(替换字符串[i].PLC, addr, (替换字符串[i].类型).ToString(), 替换字符串[i].字符串长度, 替换字符串[i].日期时间格式化);
                        if (替换字符串[i].替换内容.Length == 0)
                        {
                            // An empty 替换内容 is written back into the caller's array as "[" +
                            // GVAR(地址) + "]". Later calls therefore reuse that placeholder text
                            // without looking it up again.
                            替换字符串[i].替换内容 = "[" + VAR.GVAR(替换字符串[i].地址) + "]";
                        }
                        // An empty read value leaves the placeholder in place instead of erasing
                        // it.
                        if (newstr.Length > 0)
                        {
                            dburl = dburl.Replace(替换字符串[i].替换内容, newstr);
                        }
                    }
                }
                return dburl;
            }
            return 数据库链接;
        }
        /// <summary>
        /// Applies the same placeholder substitution as UPURL, but to a WHERE condition instead of
        /// a connection string.
        /// </summary>
        public string UPWHERE(string 条件, REPLACE[] 替换字符串)
        {
            string where = 条件;
            if (替换字符串 != null)
            {
                string addr;
                string newstr;
                int i;
                addr = "";
                
                for (i = 0; i < 替换字符串.Length; i++)
                {
                    addr = 替换字符串[i].ACT;
                    if (addr.Length > 1)
                    {
                        newstr = GET_FNA.GET(替换字符串[i].PLC, addr, (替换字符串[i].类型).ToString(), 替换字符串[i].字符串长度, 替换字符串[i].日期时间格式化);
                        if (替换字符串[i].替换内容.Length == 0)
                        {
                            替换字符串[i].替换内容 = "[" + VAR.GVAR(替换字符串[i].地址) + "]";
                        }
                        if (newstr.Length > 0)
                        {
                            where = where.Replace(替换字符串[i].替换内容, newstr);
                        }
                    }
                }
                return where;
            }
            return 条件;
        }
        /// <summary>
        /// Creates the file and its table only when the Data Source file does not exist and
        /// CONFIG.HasOleDb() is true; otherwise it does nothing. Returns at once when the table
        /// name is empty.
        /// </summary>
        public void CreateExcelFile(int ID, string 数据库链接, REPLACE[] 替换字符串, string 表名称, 字段[] 列)
        {
            string dburl;
            dburl = UPURL(数据库链接, 替换字符串);
            if (表名称.Length == 0)
            {
                return;
            }
            URL[ID] = "";
            string[] parts;
            // Example: "Provider=X;Data Source=C:\d\a.xls;Extended Properties=Y" splits on ';'.
            // The second part splits on '=', and its second piece, "C:\d\a.xls", is trimmed into
            // URL[ID].
            parts = dburl.Split(';');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].IndexOf("Data Source") > -1)
                {
                    string[] pair;
                    pair = parts[i].Split('=');
                    if (pair.Length > 1)
                    {
                        URL[ID] = pair[1].Trim();
                    }
                }
            }
            if (File.Exists(URL[ID]) == false && CONFIG.HasOleDb())
            {
                string myDir;
                myDir = Path.GetDirectoryName(URL[ID]);
                // Missing parent folders are created first so the OLE DB provider can create the
                // file. An empty directory name, which a bare file name gives, skips this step.
                if (Directory.Exists(myDir) == false && myDir.Length > 0)
                {
                    Directory.CreateDirectory(myDir);
                }
                string cmdText = " CREATE TABLE ";
                cmdText = cmdText + 表名称 + " (";
                for (int i = 0; i < 列.Length; i++)
                {
                    // A column with an empty name aborts creation entirely, so neither file nor
                    // table is made.
                    if (列[i].名称.Length == 0) { return; }
                    // Example: String column A and INT16 column B on table T give " CREATE TABLE T
                    // (A  VARCHAR,B  INTEGER)". The last column closes the parenthesis instead of
                    // adding a comma.
                    string colType = (列[i].类型==字段.DatType.String || 列[i].类型==字段.DatType.SIEMENS_String || 列[i].类型==字段.DatType.DateTime )? " VARCHAR" : " INTEGER";
                    colType += (i < 列.Length - 1 ? "," : ")");
                    
                    cmdText = cmdText + 列[i].名称 + " " + colType;
                }
                OleDbConnection con;
                OleDbCommand cmd;
                con = new OleDbConnection();
                con.ConnectionString = dburl;
                cmd = new OleDbCommand();
                cmd.Connection = con;
                cmd.CommandText = cmdText;
                using (con)
                using (cmd)
                {
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
        /// <summary>
        /// Overwrites DATA's database type and connection string with entry ID of CONFIG.dbcon. If
        /// the table is absent or too short, DATA keeps its own values.
        /// </summary>
        public void GETDBCON(int ID,SQLEXE DATA) {
            if (CONFIG.dbcon != null && CONFIG.dbcon.Length > ID) {
                DATA.数据库类型 = CONFIG.dbcon[ID].数据库类型;
                DATA.数据库链接 = CONFIG.dbcon[ID].数据库链接;
            }

        }

        /// <summary>
        /// Returns, per column, the text value that was put into the INSERT. It returns null when
        /// the table name is missing. If an exception occurs, a message box is shown and the partly
        /// filled array is returned.
        /// </summary>
        public object[] Insert(int ID, SQLEXE DATA)
        {
            object[] res = new object[DATA.列.Length];
            try
            {
                GETDBCON(DATA.数据库编号, DATA);
                
                string database_type = (DATA.数据库类型).ToString();
                string tableName;
                string dburl;
                string cmdText;
                tableName = DATA.表名称;
                if (tableName == null || tableName.Length < 1)
                {
                    return null;
                }
                if (database_type == "EXCEL" || database_type == "ACCESS")
                {
                    // Runs before UPURL is called here, but CreateExcelFile resolves the same
                    // placeholders itself.
                    CreateExcelFile(ID, DATA.数据库链接, DATA.替换字符串, DATA.表名称, DATA.列);
                }
                dburl = UPURL(DATA.数据库链接, DATA.替换字符串);
                // For EXCEL the table is addressed as a worksheet, e.g. "Data" becomes "[Data$]".
                string TableN = (database_type == "EXCEL") ? ("[" + tableName + "$]") : tableName;
                cmdText = "INSERT INTO " + TableN + " VALUES(";
                for (int i = 0; i < DATA.列.Length; i++)
                {
                    string val = "";
                    if (DATA.列[i].类型 == 字段.DatType.Bool || DATA.列[i].类型 == 字段.DatType.F32 || DATA.列[i].类型 == 字段.DatType.INT16 || DATA.列[i].类型 == 字段.DatType.INT32 || DATA.列[i].类型 == 字段.DatType.UINT16 || DATA.列[i].类型 == 字段.DatType.UINT32)
                    {
                        // Selects a 32-bit read for any type whose name contains "32" (F32, INT32,
                        // UINT32) and a 16-bit read otherwise.
                        string getType = DATA.列[i].类型.ToString().IndexOf("32") > -1 ? "UINT32" : "UINT16";

                        // Bool columns take the register bit. Numeric columns pass the raw
                        // register value, decimal count and type name to UuValue, and the result
                        // is inserted without quotes.
                        val = (DATA.列[i].类型 == 字段.DatType.Bool) ? REG.GET_BIT((int)DATA.列[i].PLC, DATA.列[i].ACT).ToString() : (new PClass()).UuValue(REG.GET_VAL((int)DATA.列[i].PLC, DATA.列[i].ACT, getType), (uint)DATA.列[i].小数位数, DATA.列[i].类型.ToString());
                        cmdText += val;
                    }
                    if (DATA.列[i].类型 == 字段.DatType.String || DATA.列[i].类型 == 字段.DatType.SIEMENS_String)
                    {
                        val = REG.GET_STRING((int)DATA.列[i].PLC, DATA.列[i].ACT, DATA.列[i].字符串长度, DATA.列[i].类型.ToString());
                        // A null string becomes empty and each single quote is doubled, e.g. O'K
                        // is inserted as 'O''K'.
                        cmdText += "'" + (val ?? "").Replace("'", "''") + "'";
                    }
                    if (DATA.列[i].类型 == 字段.DatType.DateTime)
                    {
                        DateTime dt = DateTime.Now;
                        dt = dt.ToLocalTime();
                        val = dt.ToString("yyyy-MM-dd HH:mm:ss"); //小时大写 HH 为24小时制 hh为12小时制 
                        cmdText += "'" + val + "'";
                    }
                    // The comma is added for every column but the last, even one whose type added
                    // no value.
                    if (i < DATA.列.Length - 1)
                    {
                        cmdText += ",";
                    }
                    res[i] = val;
                }
                cmdText += ")";
                SQLIU(DATA.数据库类型.ToString(), dburl, cmdText);
                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "保存记录时出错");
            }
            return res;
        }

        /// <summary>
        /// Performs the same per-column register reads as Insert and UpdateTxt but keeps none of
        /// the results. Every exception is discarded.
        /// </summary>
        public void UPADDR(SQLEXE DATA) {
            try
            {
                for (int i = 0; i < DATA.列.Length; i++)
                {
                    if (DATA.列[i].类型 == 字段.DatType.Bool || DATA.列[i].类型 == 字段.DatType.F32 || DATA.列[i].类型 == 字段.DatType.INT16 || DATA.列[i].类型 == 字段.DatType.INT32 || DATA.列[i].类型 == 字段.DatType.UINT16 || DATA.列[i].类型 == 字段.DatType.UINT32)
                    {
                        string getType = DATA.列[i].类型.ToString().IndexOf("32") > -1 ? "UINT32" : "UINT16";

                        if (DATA.列[i].类型 != 字段.DatType.Bool) {
                            (new PClass()).UuValue(REG.GET_VAL((int)DATA.列[i].PLC, DATA.列[i].ACT, getType), (uint)DATA.列[i].小数位数, DATA.列[i].类型.ToString());
                        } else {
                            REG.GET_BIT((int)DATA.列[i].PLC, DATA.列[i].ACT).ToString();
                        }
                    }
                    if (DATA.列[i].类型 == 字段.DatType.String || DATA.列[i].类型 == 字段.DatType.SIEMENS_String)
                    {
                        REG.GET_STRING((int)DATA.列[i].PLC, DATA.列[i].ACT, DATA.列[i].字符串长度, DATA.列[i].类型.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds "UPDATE table SET ..." from UpdateTxt and adds a WHERE clause only when 条件 is
        /// non-empty. When 条件 is empty, every row is updated.
        /// </summary>
        public void Update(int ID, SQLEXE DATA)
        {
            try
            {
                GETDBCON(DATA.数据库编号, DATA);
                
                string tableName = DATA.表名称;
                if (tableName == null || tableName.Length < 1)
                {
                    return;
                }
                string database_type = (DATA.数据库类型).ToString();
                if (database_type == "EXCEL" || database_type == "ACCESS")
                {
                    CreateExcelFile(ID, DATA.数据库链接, DATA.替换字符串, DATA.表名称, DATA.列);
                }
                string dburl = UPURL(DATA.数据库链接, DATA.替换字符串);
                
                string TableN = (DATA.数据库类型.ToString() == "EXCEL") ? ("[" + tableName + "$]") : tableName;
                string cmdText = "UPDATE  " + TableN + "  SET " + UpdateTxt(DATA);
                if (DATA.条件.Length > 0)
                {
                    cmdText += " WHERE " + UPWHERE(DATA.条件, DATA.替换字符串);
                }
                SQLIU(DATA.数据库类型.ToString(), dburl, cmdText);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "更新记录时出错");
            }
        }
        /// <summary>
        /// Builds the comma-separated name=value list for an UPDATE using the same reads as Insert.
        /// Here, though, text and times are wrapped in double quotes rather than single quotes.
        /// </summary>
        public string UpdateTxt(SQLEXE DATA) {
            //生成更新命令
            string UpdateDatTxt = "";
            try
            {
                for (int i = 0; i < DATA.列.Length; i++)
                {
                    string val = "";
                    if (DATA.列[i].类型 == 字段.DatType.Bool || DATA.列[i].类型 == 字段.DatType.F32 || DATA.列[i].类型 == 字段.DatType.INT16 || DATA.列[i].类型 == 字段.DatType.INT32 || DATA.列[i].类型 == 字段.DatType.UINT16 || DATA.列[i].类型 == 字段.DatType.UINT32)
                    {
                        string getType = DATA.列[i].类型.ToString().IndexOf("32") > -1 ? "UINT32" : "UINT16";

                        val = (DATA.列[i].类型 == 字段.DatType.Bool) ? REG.GET_BIT((int)DATA.列[i].PLC, DATA.列[i].ACT).ToString() : (new PClass()).UuValue(REG.GET_VAL((int)DATA.列[i].PLC, DATA.列[i].ACT, getType), (uint)DATA.列[i].小数位数, DATA.列[i].类型.ToString());
                        UpdateDatTxt += DATA.列[i].名称 + "=" + val;
                    }
                    if (DATA.列[i].类型 == 字段.DatType.String || DATA.列[i].类型 == 字段.DatType.SIEMENS_String)
                    {
                        val = REG.GET_STRING((int)DATA.列[i].PLC, DATA.列[i].ACT, DATA.列[i].字符串长度, DATA.列[i].类型.ToString());
                        // Embedded double quotes are doubled, e.g. column N holding A"B becomes
                        // N="A""B".
                        UpdateDatTxt += DATA.列[i].名称 + "=\"" + (val ?? "").Replace("\"", "\"\"") + "\"";
                    }
                    if (DATA.列[i].类型 == 字段.DatType.DateTime)
                    {
                        DateTime dt = DateTime.Now;
                        dt = dt.ToLocalTime();
                        val = dt.ToString("yyyy-MM-dd HH:mm:ss"); //小时大写 HH 为24小时制 hh为12小时制 
                        UpdateDatTxt += DATA.列[i].名称 + "=\"" + val + "\"";
                    }
                    if (i < DATA.列.Length - 1)
                    {
                        UpdateDatTxt += ",";
                    }

                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "生成更新出错");
                // The error is shown here and then rethrown, so Update's handler shows a second
                // message box.
                throw;
            }
            return UpdateDatTxt;
        }

        /// <summary>
        /// Queues a command with "0" in the first slot; SQLSELECT puts its request id there
        /// instead. Nothing is returned, so no result or failure reaches the caller.
        /// </summary>
        public void SQLIU(string DTYPE, string CONTXT, string CMDTXT)
        {
            new RTSQL().CTRDT(new string[]{"0", DTYPE, CONTXT, CMDTXT});
        }
        /// <summary>
        /// Queues the query under a fresh id from GID, then polls CDBS for its result every 100 ms,
        /// up to 20 times. The calling thread is blocked for about two seconds at most, and null is
        /// returned if no table arrives in that time.
        /// </summary>
        public DataTable SQLSELECT(string DTYPE, string CONTXT, string CMDTXT)
        {
            ulong mark = new RTSQL().GID();
            new RTSQL().CTRDT(new string[]{mark.ToString(), DTYPE, CONTXT, CMDTXT});
            for (int i=0; i < 20; i++) {
                Thread.Sleep(100);
                DataTable table;
                if (new RTSQL().CDBS(mark,null,out table)) {
                    return table;
                }
            }
            return null;
        }
        public void SQL_EXECUTE(int CONID, string CMDTXT) {
            if (CONFIG.dbcon != null && CONFIG.dbcon.Length > CONID) {
                SQLIU(CONFIG.dbcon[CONID].数据库类型.ToString(), CONFIG.dbcon[CONID].数据库链接, CMDTXT);
            }
        }
        /// <summary>
        /// Returns an empty table when the connection index is out of range. It can still return
        /// null when SQLSELECT times out.
        /// </summary>
        public DataTable SQL_SELECT(int CONID, string CMDTXT) {
            DataTable dt = new DataTable();
            if (CONFIG.dbcon != null && CONFIG.dbcon.Length > CONID)
            {
                dt = SQLSELECT(CONFIG.dbcon[CONID].数据库类型.ToString(), CONFIG.dbcon[CONID].数据库链接, CMDTXT);
            }
            return dt;
        }
        /// <summary>
        /// Reads at most one row and hands it to WPLC, which writes changed values into the PLC.
        /// </summary>
        public void Select(int ID, SQLEXE DATA)
        {
            string database_type,cmdText;
            try
            {
                GETDBCON(DATA.数据库编号, DATA);
                
                string tableName = DATA.表名称;
                if (tableName == null || tableName.Length < 1)
                {
                    return;
                }
                database_type = (DATA.数据库类型).ToString();
                if (database_type == "EXCEL" || database_type == "ACCESS")
                {
                    CreateExcelFile(ID, DATA.数据库链接, DATA.替换字符串, DATA.表名称, DATA.列);
                }
                string dburl = UPURL(DATA.数据库链接, DATA.替换字符串);
                
                // Example: MYSQL gives "SELECT A,B FROM T WHERE ... limit 1", while other types
                // give "SELECT TOP 1  A,B FROM  T WHERE ...".
                cmdText = database_type=="MYSQL"?"SELECT ":"SELECT TOP 1  ";

                for (int i = 0; i < DATA.列.Length; i++)
                {
                    cmdText += DATA.列[i].名称;
                    if (i < DATA.列.Length - 1)
                    {
                        cmdText += ",";
                    }
                }
                string TableN = (DATA.数据库类型.ToString() == "EXCEL") ? ("[" + tableName + "$]") : tableName;
                cmdText += " FROM  " + TableN;
                if (DATA.条件.Length > 0)
                {
                    cmdText += " WHERE " + UPWHERE(DATA.条件,DATA.替换字符串);
                }
                if (database_type == "MYSQL") {
                    cmdText += " limit 1";
                }
                DataTable Table = SQLSELECT(DATA.数据库类型.ToString(), dburl, cmdText);
                WPLC(Table, DATA.列);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "查询记录时出错");
            }
        }

        /// <summary>
        /// Writes the first row of the table back to the registers, matching columns by position,
        /// not by name. Definitions beyond the table's column count are skipped. A null or empty
        /// table writes nothing.
        /// </summary>
        public void WPLC(DataTable Table,字段[] 列)
        {
            if (Table != null)
            {
                if (Table.Rows.Count > 0)
                {
                    for (int i = 0; i < 列.Length; i++)
                    {
                        if (i < Table.Columns.Count)
                        {
                            string columnval = Table.Rows[0][i].ToString();
                            

                            UInt32 f32bits;
                            UInt16 bitval;
                            decimal num;
                            // The value must parse as an unsigned number, so text such as "True"
                            // fails and nothing is written.
                            if (列[i].类型 == 字段.DatType.Bool && UInt16.TryParse(columnval, out bitval))
                            {
                                if (REG.GET_BIT((int)列[i].PLC, 列[i].ACT) != bitval)
                                {
                                    REG.SEND_WBit((int)列[i].PLC, 列[i].ACT, bitval);
                                }
                            }

                            if (列[i].类型 == 字段.DatType.F32 && Decimal.TryParse(columnval, out num))
                            {
                                // The value is scaled to an integer by 10^小数位数 and converted by
                                // FloatFormatInt32. The register is compared against that bit
                                // pattern read as a float, and it is written only when different.
                                f32bits = (uint)(new PClass()).FloatFormatInt32(((ulong)(Int32)(num * (UInt16)Math.Pow(10, 列[i].小数位数))), (uint)列[i].小数位数);
                                if (REG.GET_F32((int)列[i].PLC, 列[i].ACT) != BitConverter.ToSingle(BitConverter.GetBytes(f32bits), 0))
                                {
                                    REG.SEND_DWord((int)列[i].PLC, 列[i].ACT, f32bits);
                                }
                            }
                            if (列[i].类型 == 字段.DatType.INT16 && Decimal.TryParse(columnval, out num))
                            {
                                // Example: "-0.3" with 1 decimal gives -3 as Int16. That is stored
                                // as the UInt16 bit pattern 65533.
                                UInt16 uival16 = (UInt16)((Int16)(num * (UInt16)Math.Pow(10, 列[i].小数位数)));
                                if (REG.GET_UINT16((int)列[i].PLC, 列[i].ACT) != uival16)
                                {
                                    REG.SEND_WDs((int)列[i].PLC, 列[i].ACT, new UInt16[] { uival16 });
                                }
                            }
                            if (列[i].类型 == 字段.DatType.INT32 && Decimal.TryParse(columnval, out num))
                            {
                                uint uival32 = (uint)((Int32)(num * (UInt16)Math.Pow(10, 列[i].小数位数)));
                                if (REG.GET_UINT32((int)列[i].PLC, 列[i].ACT) != uival32)
                                {
                                    REG.SEND_DWord((int)列[i].PLC, 列[i].ACT, uival32);
                                }
                            }

                            if (列[i].类型 == 字段.DatType.UINT16 && Decimal.TryParse(columnval, out num))
                            {
                                // Example: "12.5" with 2 decimals scales to 1250 before the
                                // compare and write.
                                UInt16 uival16 = (UInt16)(num * (UInt16)Math.Pow(10, 列[i].小数位数));
                                if (REG.GET_UINT16((int)列[i].PLC, 列[i].ACT) != uival16)
                                {
                                    REG.SEND_WDs((int)列[i].PLC, 列[i].ACT, new UInt16[] { uival16 });
                                }
                            }
                            if (列[i].类型 == 字段.DatType.UINT32 && Decimal.TryParse(columnval, out num))
                            {
                                uint uival32 = (uint)(num * (UInt16)Math.Pow(10, 列[i].小数位数));
                                if (REG.GET_UINT32((int)列[i].PLC, 列[i].ACT)!= uival32)
                                {
                                    REG.SEND_DWord((int)列[i].PLC, 列[i].ACT, uival32);
                                }
                            }

                            // Only DatType.String is written back; SIEMENS_String columns are read
                            // by Insert but never written here.
                            if (列[i].类型 == 字段.DatType.String)
                            {
                                if (REG.GET_STRING((int)列[i].PLC, 列[i].ACT, 列[i].字符串长度) != columnval)
                                {
                                    DCON.Send_Control((int)列[i].PLC, 列[i].ACT, "字符串写入", columnval);
                                }
                            }
                            if (列[i].类型 == 字段.DatType.DateTime)
                            {
                                DateTime dt;
                                if (DateTime.TryParse(columnval, out dt))
                                {
                                    // The time is stored as its 64-bit Ticks count, and it is
                                    // written only if it differs from the register value.
                                    UInt64 val64 = (UInt64)dt.Ticks;
                                    if (REG.GET_LWORD((int)列[i].PLC, 列[i].ACT) != val64)
                                    {
                                        REG.SEND_LWord((int)列[i].PLC, 列[i].ACT, val64);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
