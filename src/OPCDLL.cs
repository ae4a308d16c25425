using System;
using OPC;

namespace GARSATEC
{
    /// <summary>
    /// OPC DA / OPC UA 客户端。OPC DA 参数 "主机;ProgID"，OPC UA 参数 "opc.tcp://地址;用户;密码"。
    /// 地址即 OPC 项名；GET_VAL 返回项的文本值（无数据为 ""），SET_VAL 写入项。
    /// 本机没有 OPC 客户端，由 stubs/OPC 的 OpcClient 替身（项保存在内存中）承担。
    /// </summary>
    public class OPCDLL
    {
        OpcClient C = new OpcClient();

        public OPCDLL(int pid, string OPCType, string PARAM)
        {
            String[] P = PARAM.Split(';');
            if (OPCType == "OPC UA") C.Connect(P[0], P[1], P[2]);
            else C.Connect(PARAM, "", "");
        }

        public string GET_VAL(string ADDR)
        {
            return C.Read(ADDR) ?? "";
        }

        public void SET_VAL(string ADDR, string VAL)
        {
            C.Write(ADDR, VAL);
        }
    }
}
