using System;

namespace GARSATEC
{
    /// <summary>
    /// 欧姆龙 FINS/TCP 通讯。协议在后续实现：TXD 返回 null（未发送），RXD 返回 ""（无数据）。
    /// </summary>
    class OMRON_FINS_TCP_COM
    {
        public OMRON_FINS_TCP_COM(int pid, COM C)
        {
        }

        public byte[] TXD(COM C, byte[] TxData)
        {
            return null;
        }

        public string RXD(COM C, byte[] RxData)
        {
            return "";
        }
    }
}
