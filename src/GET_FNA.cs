/*
 * Returns a PLC value as text, chosen by TYPE: numeric types read a raw register and convert it
 * through PClass.UuValue, string types read through REG.GET_STRING, and DateTime formats the local
 * clock; any other TYPE returns "NULL".
 */
using System;
using System.Windows.Forms;

namespace GARSATEC
{
public class GET_FNA
{
    
public static string GET(uint PLC,string ADDR,string TYPE,int LEN,string FORMAT)
{
    string gValue="NULL";
    
    if((TYPE=="INT16")||(TYPE=="INT32")||(TYPE=="UINT16")||(TYPE=="UINT32")||(TYPE=="F32"))
    {
		string vType="";
		// Any type containing "32" reads 32 bits, e.g. INT32 and F32 read UINT32, while INT16 and
		// UINT16 read UINT16.
		if(TYPE.IndexOf("32")>-1)
			vType="UINT32";
		else
			vType="UINT16";
		uint value=REG.GET_VAL((int)PLC,ADDR,vType);   //得到寄存器 值
        gValue= ( new PClass() ).UuValue( value, 0, TYPE );
    }else if(( TYPE=="String")||(TYPE=="SIEMENS_String"))
    {
        gValue=REG.GET_STRING((int)PLC,ADDR,LEN,TYPE);
    }else if(TYPE=="DateTime")
    {
        DateTime cdate=DateTime.Now;
        cdate=cdate.ToLocalTime();
        gValue=cdate.ToString(FORMAT);
    }

    return gValue;
}
}
}
