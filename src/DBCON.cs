using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 数据库连接：类型和连接字符串，SQLEXE.数据库编号 指向 CONFIG.数据库连接 中的一项。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class DBCON
    {
        /// <summary>
        /// Numbered from 0 in declaration order, so reordering changes the number each type maps
        /// to.
        /// </summary>
        public enum DBType : int
        {
            EXCEL = 0,
            ACCESS,
            MYSQL,
            SQLSERVER
        }
        DBType dbtype = DBType.EXCEL;
        String dburl = "";

        public DBType 数据库类型 { get { return dbtype; } set { dbtype = value; } }
        public String 数据库链接 { get { return dburl; } set { dburl = value; } }
        public override string ToString() { return 数据库类型 + ":" + 数据库链接; }
    }
}
