/*
 * Passes every call straight to MITSUBISHI_FX with the same arguments. This gives DELTA_DVP the
 * same control-command, bit-write, word-write, read-request and receive handling as that class.
 */
using System;
using GARSATEC;
using System.IO.Ports;
using System.Windows.Forms;
using System.Net.Sockets;

namespace GARSATEC
{
    class DELTA_DVP
    {
        //（2）控制命令发送
        public void Send_Control(int pid, string ADDR, string MOD, string VSTR)
        {
            // A new MITSUBISHI_FX is created for each call, so this class keeps no state between
            // calls.
            new MITSUBISHI_FX().Send_Control(pid, ADDR, MOD, VSTR);
        }
        public void SEND_WBit(int pid, string ADDR, UInt16 VAL)
        {
            new MITSUBISHI_FX().SEND_WBit(pid, ADDR, VAL);
        }
        public void SEND_WDs(int pid,string ADDR,UInt16[] VAL) {
            new MITSUBISHI_FX().SEND_WDs(pid, ADDR, VAL);
        }
        public void SEND_RDs(int pid, string ADDR, int len)
        {
            new MITSUBISHI_FX().SEND_RDs(pid, ADDR, len);
        }
        public void RXD_Hand(int pid, string Txt, string C, string R)
        {
            new MITSUBISHI_FX().RXD_Hand(pid, Txt, C, R);
        }


    }
}
