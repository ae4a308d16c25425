/*
 * Plain holder whose properties each read and write one private field, with no checks: four
 * strings that start empty and one flag that starts false.
 */
using System.Data.OleDb;
using System.Windows.Forms;
using System.Timers;

namespace GARSATEC
{
public class XML_SELECT_WHERE
{
    private string nodeName="";
    private string whereAttr="";
    private string whereValue="";
    private string returnAttr="";
    /// <summary>
    /// Nothing in this class sets the flag except its property setter.
    /// </summary>
    private bool matched=false;
    public string 节点名   
    {
        get{ return nodeName;}
        set{ nodeName=value;}
    }
     public string 条件属性名   
    {
        get{ return whereAttr;}
        set{ whereAttr=value;}
    }
    public string 条件属性值   
    {
        get{ return whereValue;}
        set{ whereValue=value;}
    }
    public string 返回属性名   
    {
        get{ return returnAttr;}
        set{ returnAttr=value;}
    }
    public bool 匹配结果
    {
        get{ return matched;}
        set{ matched=value;}
    }
}
}
