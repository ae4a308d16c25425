using System;

namespace GARSATEC
{
    /// <summary>
    /// OPC 通道的面板动作与数值写入（经 PControl.OPCDA）。后续实现，现在各方法不做任何事。
    /// </summary>
    class OPCs
    {
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
        }

        public void SendValue(int pid, string ADDR, string AType, string val)
        {
        }
    }
}
