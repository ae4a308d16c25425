using System;

namespace GARSATEC
{
    /// <summary>
    /// OPC DA / OPC UA 客户端。后续实现：GET_VAL 返回 ""（无数据），SET_VAL 不做任何事。
    /// </summary>
    public class OPCDLL
    {
        public OPCDLL(int pid, string OPCType, string PARAM)
        {
        }

        public string GET_VAL(string ADDR)
        {
            return "";
        }

        public void SET_VAL(string ADDR, string VAL)
        {
        }
    }
}
