using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 一条数据库操作：连接、表名称、条件、列和替换字符串。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class SQLEXE
    {
        int dbid = 0;
        DBCON.DBType dbtype = DBCON.DBType.EXCEL;
        String dburl = "";
        String table = "";
        String where = "";
        字段[] cols = new 字段[0];
        /// <summary>
        /// Starts as null, while 列 starts as an empty array.
        /// </summary>
        REPLACE[] rep;

        public int 数据库编号 { get { return dbid; } set { dbid = value; } }
        public DBCON.DBType 数据库类型 { get { return dbtype; } set { dbtype = value; } }
        public String 数据库链接 { get { return dburl; } set { dburl = value; } }
        public String 表名称 { get { return table; } set { table = value; } }
        /// <summary>
        /// A null condition is stored as "", so 条件 never returns null.
        /// </summary>
        public String 条件 { get { return where; } set { where = value ?? ""; } }
        public 字段[] 列 { get { return cols; } set { cols = value; } }
        public REPLACE[] 替换字符串 { get { return rep; } set { rep = value; } }
        /// <summary>
        /// Shows the table name as the label in the property grid.
        /// </summary>
        public override string ToString() { return 表名称; }
    }
}
