using System;

namespace GARSATEC
{
    /// <summary>
    /// 三菱 FX 编程口串行帧。后续实现：现在不组帧，返回 null 且 RetFlag 为 false。
    /// </summary>
    class FX_SERIAL
    {
        public byte[] R_DT(string DTYPE, string ADDR, int LEN, out bool RetFlag)
        {
            RetFlag = false;
            return null;
        }

        public byte[] S_DT(string DTYPE, string ADDR, string HEX, out bool RetFlag)
        {
            RetFlag = false;
            return null;
        }

        public byte[] SR_BIT(string DTYPE, string ADDR, uint VAL, out bool RetFlag)
        {
            RetFlag = false;
            return null;
        }
    }
}
