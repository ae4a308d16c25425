/*
 * Small helpers for the PLC code: one joins two byte arrays, and the other turns parsed PLC数值
 * values into 字段 records.
 */
using System.Windows.Forms;
using System.IO.Ports;
using System.Net.Sockets;

namespace GARSATEC
{
    class COMETH
    {
        //PLC具体功能模块

        public byte[] AddiTionalBytes(byte[] DT1, byte[] DT2)
        {
            // When DT1 is null, DT2 itself is returned rather than a copy; otherwise a new array
            // holds DT1's bytes followed by DT2's, so {1,2} and {3} give {1,2,3}.
            if (DT1 != null)
            {
                byte[] NDT = new byte[DT1.Length + DT2.Length];
                int j = 0;
                for (int i = 0; i < DT1.Length; i++)
                {
                    NDT[i] = DT1[j];
                    j++;
                }
                j = 0;
                for (int i = DT1.Length; i < NDT.Length; i++)
                {
                    NDT[i] = DT2[j];
                    j++;
                }
                return NDT;
            }
            else
                return DT2;
        }

        //字段 CELL[字段]
        public 字段[] CREATE_CELL(PLC数值[] 拆分值)
        {
            字段[] CELL = new 字段[拆分值.Length];
            for (int i = 0; i < CELL.Length; i++)
            {
                CELL[i] = new 字段();
                CELL[i].PLC = 拆分值[i].PLC;
                // 名称 starts empty and 地址 comes from ACT; the remaining fields are copied one to
                // one.
                CELL[i].名称 = "";
                CELL[i].地址 = 拆分值[i].ACT;
                CELL[i].类型 = 拆分值[i].类型;
                CELL[i].字符串长度 = 拆分值[i].字符串长度;
                CELL[i].小数位数 = 拆分值[i].小数位数;
            }
            return CELL;
        }

    }
}
