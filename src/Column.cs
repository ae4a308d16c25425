/*
 * Holds the display settings of one data column: name, address, PLC number, data type, width,
 * colors, font, display mode and indicator texts. The expandable converter lets a property grid
 * show it as nested properties, and ACT derives a cached actual address from PLC and HDADDR.
 */
using System.Drawing;
using System.ComponentModel;

namespace GARSATEC
{
    [ToolboxItem(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Column
    {
    	///<summary>
    	/// 实际地址(只读)
    	///</summary>
    	string ACTADDR="";
    	[Browsable(false)]
    	public string ACT
    	{
    		// VAR.GADDR computes the value on first read; while the result is empty it is
    		// recomputed each time, and once set it is returned unchanged even if PLC or HDADDR
    		// change later.
    		get{
    			if(ACTADDR.Length <= 0)
    			return ACTADDR=new VAR().GADDR((int)PLC,HDADDR);
    			else return ACTADDR;
    		}
    	}
    	string name="";
    	string Addr="";
    	uint plc;
    	字段.DatType type;
    	int decimals;
    	int strLen=20;
    	int W=100;
    	Font F;
    	Color TC=Color.Black;
    	Color BC=Color.White;
    	TypeEnum GongGeng;
    	
    	/// <summary>
    	/// Hidden from the property grid; stores the raw address without the parsing that 地址
    	/// applies.
    	/// </summary>
    	[Browsable(false)]
    	public string HDADDR{
    		get{
    			return Addr;
    		}
    		set{
    			Addr=value;
    		}
    	}
    	
    	public uint PLC{
    		get{ return plc;}
    		set{ plc=value;}
    	}
    	
       	public 字段.DatType 类型{
    		get{ return type;}
    		set{ type=value;}
    	}
    	public string 名称{
    		get{ return name;}
    		set{ name=value;}
    	}
    	public string 地址{
    		get{ return Addr;}
    		// VAREDIT.R returns the address text to store and a PLC number in E; when E is 666666
    		// the current PLC is kept.
    		set{ uint E;
    		Addr=VAREDIT.R(value,out E);
    		if(E != 666666) PLC =E ;
    		}
    	}
    	public int 小数位数{
    		get{ return decimals;}
    		set{ decimals=value;}
    	}
    	public int 字符串长度{
    		get{ return strLen;}
    		set{ strLen=value;}
    	}
    	public int 显示宽度{
    		get{ return W;}
    		set{ W=value;}
    	}
    	public Color 字体颜色{
    		get{ return TC;}
    		set{ TC=value;}
    	}
    	public Color 背景颜色{
    		get{ return BC;}
    		set{ BC=value;}
    	}
    	public Font 字体样式{
    		get{ return F;}	
    set{ F=value;}
    	}
    	
        [DescriptionAttribute("设置当前控件的显示功能：指示, 数据显示"), CategoryAttribute("GARSATEC")]
    	public  TypeEnum 显示功能{
    		get{ return GongGeng;}
    		set{ GongGeng=value;}
    	}
    	
    	public enum TypeEnum//显示方式
		{
			数据显示=0,//直接显示当前采集的值
			指示=1,//与预设的值对应进行显示，地址属性为正在执行的标记
			不显示=2,
		};

		string[] texts;
		public string[] 指示文本
		{
			get { return texts; }
			set { texts = value; }
		}

    	public Column(){
    	}
    	/// <summary>
    	/// Used as the column's label, so an unnamed column shows an empty string.
    	/// </summary>
    	public override string ToString()
    	{
    		return 名称;
    	}
    }
}
