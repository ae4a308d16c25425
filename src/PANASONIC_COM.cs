using System;

namespace GARSATEC
{
    /// <summary>
    /// 松下 Mewtocol 通讯（PANASONIC_MEWTOCOL_COM / PANASONIC_MEWTOCOL_TCP）。协议在后续实现：TXD 返回 null（未发送），RXD 返回 ""（无数据）。
    /// </summary>
    class PANASONIC_COM
    {
        public PANASONIC_COM(int pid, COM C)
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
