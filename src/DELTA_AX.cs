/*
 * Declares the DELTA_AX class, which has no members.
 */
using GARSATEC;
using System.IO.Ports;
using System.Windows.Forms;
using System.Net.Sockets;

namespace GARSATEC
{
    class DELTA_AX
    {
    }
}
