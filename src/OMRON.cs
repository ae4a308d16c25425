using System;

namespace GARSATEC
{
    /// <summary>
    /// 欧姆龙 FINS / Host Link 地址层。后续实现，现在各方法不做任何事。
    /// </summary>
    class OMRON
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

        public void SEND_RDs(int pid, string ADDR, int len)
        {
        }

        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
        }
    }
}
