using System;

namespace GARSATEC
{
    /// <summary>
    /// AB EtherNet/IP 通道（CIP），参数为该通道的配置字符串。后续实现，现在构造不做任何事。
    /// </summary>
    public class AB_M8XX_EIP
    {
        public AB_M8XX_EIP(int pid, string ComTxt)
        {
        }
    }
}
