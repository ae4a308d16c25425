using System;

namespace GARSATEC
{
    /// <summary>
    /// 三菱 FX 通讯（MITSUBISHI_FX_MC_QNA_3E_TCP / MITSUBISHI_FX_MC_QNA_1E_TCP / MITSUBISHI_FX_SERIAL），
    /// 帧由 MITSUBISHI_FX 组成。协议在后续实现：TXD、TSEND 返回 null（未发送），RXD 返回 ""（无数据）。
    /// </summary>
    class MITSUBISHI_FX_MC_QNA_3E_COM
    {
        public MITSUBISHI_FX_MC_QNA_3E_COM(int pid, COM C)
        {
        }

        public byte[] TXD(COM C, byte[] TxData)
        {
            return null;
        }

        public byte[] TSEND(byte[] WDT)
        {
            return null;
        }

        public string RXD(COM C, byte[] RxData)
        {
            return "";
        }
    }
}
