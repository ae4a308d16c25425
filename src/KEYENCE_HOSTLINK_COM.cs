using System;

namespace GARSATEC
{
    /// <summary>
    /// 基恩士 KV 上位链路通讯（KEYENCE_HOSTLINK_COM / KEYENCE_HOSTLINK_TCP）。协议在后续实现：TXD 返回 null（未发送），RXD 返回 ""（无数据）。
    /// </summary>
    class KEYENCE_HOSTLINK_COM
    {
        public KEYENCE_HOSTLINK_COM(int pid, COM C)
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
