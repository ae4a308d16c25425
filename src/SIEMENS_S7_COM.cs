using System;

namespace GARSATEC
{
    /// <summary>
    /// 西门子 S7 通讯（S7comm，ISO-on-TCP）。协议在后续实现：TXD 返回 null（未发送），RXD 返回 ""（无数据）。
    /// </summary>
    class SIEMENS_S7_COM
    {
        public SIEMENS_S7_COM(int pid, COM C)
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
