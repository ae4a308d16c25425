using System;

namespace GARSATEC
{
    /// <summary>
    /// 西门子 S7comm 地址层（SIEMENS 是 S7-200 Modbus，不是这个）。后续实现，现在各方法不做任何事。
    /// </summary>
    class SIEMENS_S7
    {
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
        }

        public void SEND_WBit(int pid, string ADDR, ushort VAL)
        {
        }

        public void SEND_WDs(int pid, string ADDR, ushort[] VAL)
        {
        }

        public void SEND_WBs(int pid, string ADDR, byte[] VAL)
        {
        }

        public void SEND_RDs(int pid, string ADDR, int len)
        {
        }

        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
        }
    }
}
