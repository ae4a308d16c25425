using System;
using System.Data;
using GARSATEC;
using Xunit;

namespace GARSATEC.Tests
{
    /// <summary>
    /// DATABASE with SQLEXE through RTSQL's thread and MYSQL.RTIM, against MariaDB on 127.0.0.1
    /// (database garsatec, user garsatec, as .ci/run sets it up), with values from the Modbus
    /// stand-in of PLC 0.
    /// </summary>
    [Collection("HMI")]
    public class 数据库Tests
    {
        const string 链接 = "Server=127.0.0.1;Port=3306;Database=garsatec;Uid=garsatec;Pwd=garsatec;CharSet=utf8mb4;";

        static 字段 列(string 名称, string 地址, 字段.DatType 类型)
        {
            // Every column gets a string length of 4; D110 holds "AB" in its first word.
            return new 字段 { 名称 = 名称, 地址 = 地址, 类型 = 类型, 字符串长度 = 4 };
        }

        static object 查(DATABASE db, string sql)
        {
            DataTable t = db.SQL_SELECT(0, sql);
            // First cell of the result, or null for no rows or no table.
            return t != null && t.Rows.Count > 0 ? t.Rows[0][0] : null;
        }

        [Fact]
        public void PLC值存入表_按条件更新_再读回PLC()
        {
            var form = HMI.Form;
            // Link 1 is link 0 with the database name replaced by [D140], which is filled from the
            // PLC further down.
            form.config.数据库连接 = new[] { new DBCON { 数据库类型 = DBCON.DBType.MYSQL, 数据库链接 = 链接 }, new DBCON { 数据库类型 = DBCON.DBType.MYSQL, 数据库链接 = 链接.Replace("=garsatec;Uid", "=[D140];Uid") } };
            var db = new DATABASE();
            db.SQL_EXECUTE(0, "DROP TABLE IF EXISTS 记录");
            db.SQL_EXECUTE(0, "CREATE TABLE 记录 (编号 INT, 值 INT, 名称 VARCHAR(20), 时间 VARCHAR(20))");

            HMI.写字(101, 7); HMI.写字(100, 321); HMI.写字(110, 0x4241);   // D110 "AB"
            Assert.True(HMI.Until(() => REG.GET_WORD(0, "D101") == 7 && REG.GET_WORD(0, "D100") == 321 && REG.GET_STRING(0, "D110", 4) == "AB"));

            var 表 = new SQLEXE { 数据库编号 = 0, 表名称 = "记录" };
            表.列 = new[] { 列("编号", "D101", 字段.DatType.INT16), 列("值", "D100", 字段.DatType.INT16), 列("名称", "D110", 字段.DatType.String), 列("时间", "", 字段.DatType.DateTime) };
            db.Insert(0, 表);
            // The insert runs on the SQL thread, so the row is waited for.
            Assert.True(HMI.Until(() => "AB".Equals(查(db, "SELECT 名称 FROM 记录 WHERE 编号=7 AND 值=321"))));

            HMI.写字(100, 555);
            REG.SEND_SIEMENS_STRING(6, "DB5.0", "S7");
            Assert.True(HMI.Until(() => REG.GET_WORD(0, "D100") == 555 && REG.GET_SIEMENS_STRING(6, "DB5.0", 4) == "S7"));
            // [D101] is replaced by D101's value through 替换字符串, so the condition becomes 编号=7.
            var 改 = new SQLEXE { 数据库编号 = 0, 表名称 = "记录", 条件 = "编号=[D101]" };
            改.列 = new[] { 列("值", "D100", 字段.DatType.INT16), 列("名称", "DB5.0<CF/>6", 字段.DatType.SIEMENS_String) };
            改.替换字符串 = new[] { new REPLACE { 地址 = "D101", 类型 = 字段.DatType.INT16 } };
            db.Update(0, 改);
            Assert.True(HMI.Until(() => 555.Equals(查(db, "SELECT 值 FROM 记录 WHERE 编号=7")) && "S7".Equals(查(db, "SELECT 名称 FROM 记录 WHERE 编号=7"))));

            DCON.Send_Control(0, "D140", "字符串写入", "garsatec");              // the database's name, for [D140] in link 1
            Assert.True(HMI.Until(() => REG.GET_STRING(0, "D140", 8) == "garsatec"));
            var 读 = new SQLEXE { 数据库编号 = 1, 表名称 = "记录", 条件 = "编号=[D101]" };
            // The second replacement puts D140's eight characters into link 1's database name.
            读.替换字符串 = new[] { 改.替换字符串[0], new REPLACE { 地址 = "D140", 类型 = 字段.DatType.String, 字符串长度 = 8 } };
            db.SQL_EXECUTE(0, "ALTER TABLE 记录 ADD 温度 REAL");
            db.SQL_EXECUTE(0, "UPDATE 记录 SET 温度=23.75 WHERE 编号=7");
            读.列 = new[] { 列("值", "D120", 字段.DatType.INT16), 列("温度", "D130", 字段.DatType.F32) };
            读.列[1].小数位数 = 2;                                            // F32 scaled by 10², as the INT columns are
            REG.GET_WORD(0, "D120");
            db.Select(0, 读);
            // D131 is the high word and D130 the low word of the float's bits.
            Assert.True(HMI.Until(() => HMI.读字(120) == 555 && BitConverter.ToSingle(BitConverter.GetBytes(HMI.读字(131) << 16 | HMI.读字(130)), 0) == 23.75f));
            db.SQL_EXECUTE(0, "UPDATE 记录 SET 温度=-1.5 WHERE 编号=7");    // a negative value passes as signed, as INT32's does
            db.Select(0, 读);
            Assert.True(HMI.Until(() => REG.GET_F32(0, "D130") == -1.5f));
            读.列[1] = 列("温度", "U130", 字段.DatType.F32);                  // a U double word is written at once and flags the U file
            读.列[1].小数位数 = 2;
            db.Select(0, 读);
            Assert.True(HMI.Until(() => REG.GET_F32(0, "U130") == -1.5f && !REG.IS_UR_UP[0]));
            db.Select(0, 读);                                               // the same value is not written again
            Assert.False(REG.IS_UR_UP[0]);
        }

        [Fact]
        public void U寄存器存入UDTA文件_启动时读回()
        {
            var form = HMI.Form;
            // The file of PLC 0's U registers.
            string 文件 = System.Windows.Forms.Application.StartupPath + "/UDTA/DT0.DAT";
            DCON.Send_Control(0, "U10", "字写入", "4660");                     // 0x1234, kept by Rtheout
            // U10 sits at byte 20 (10 words × 2 bytes), low byte first: 0x34, then 0x12.
            Assert.True(HMI.Until(() => System.IO.File.Exists(文件) && new PClass().RBIN(文件)[20] == 0x34 && new PClass().RBIN(文件)[21] == 0x12));
            REG.UR[0, 10] = 0;
            // Reading the file back must restore the word cleared in memory.
            new PClass().RBinFile(0);
            Assert.Equal(0x1234, REG.UR[0, 10]);
        }
    }
}
