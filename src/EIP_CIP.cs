using System;

namespace GARSATEC
{
    /// <summary>
    /// EtherNet/IP CIP 标签读写。后续实现，现在各方法不做任何事。
    /// </summary>
    class EIP_CIP
    {
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
        }

        public void SendValue(int pid, string ADDR, string AType, string[] val)
        {
        }
    }
}
