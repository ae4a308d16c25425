using System.Data.OleDb;
using System.Windows.Forms;
using System.Timers;

namespace GARSATEC
{
/// <summary>
/// Plain holder of lookup conditions; it performs no lookup itself.
/// </summary>
public class XML_SELECT_WHERE
{
    /// <summary>
    /// Strings start empty, not null, until a caller assigns them.
    /// </summary>
    private string txt1="";
    private string txt2="";
    private string txt3="";
    private string txt4="";
    private bool txt5=false;
    public string 节点名   
    {
        get{ return txt1;}
        set{ txt1=value;}
    }
     public string 条件属性名   
    {
        get{ return txt2;}
        set{ txt2=value;}
    }
    public string 条件属性值   
    {
        get{ return txt3;}
        set{ txt3=value;}
    }
    public string 返回属性名   
    {
        get{ return txt4;}
        set{ txt4=value;}
    }
    public bool 匹配结果
    {
        get{ return txt5;}
        set{ txt5=value;}
    }
}
}
