using System;

namespace GARSATEC
{
    /// <summary>
    /// 松下 Mewtocol 地址层（面板动作、字读写 -> DCON 队列，应答 -> REG）。后续实现，现在各方法不做任何事。
    /// </summary>
    class PANASONIC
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
