/*
 * Shows a context menu at screen point P with one entry per state text of the given Employee, in
 * the language picked by PClass.Language. Clicking an entry sends a value through DCON.SendValue,
 * together with the stored PID, address and type. The menu is shown only when an Employee is given
 * and ATYPE contains "INT"; otherwise it is disposed at once. The click handler reads the entry's
 * index and, unless the switch condition is the index literal, sends that state's MinVal instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Management;


namespace GARSATEC
{
    class CBoxSelected
    {
        private int PID = 0;
        private Employee STXT;
        private string AD = "";
        private string AT = "";
        private string BT = "";
        public CBoxSelected(Point P,int pid, string BType,string ADDR, string ATYPE, Employee 显示文本)
        {
            PID = pid;
            AD = ADDR;
            AT = ATYPE;
            BT = BType;
            STXT = 显示文本;
            ContextMenuStrip CMenuStrip = new ContextMenuStrip();
            CMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(CMenuStrip_ItemClicked);
            CMenuStrip.ShowImageMargin = false;
            // ATYPE must be non-null whenever an Employee is passed, because IndexOf is called on
            // it.
            if (显示文本!=null && ATYPE.IndexOf("INT")>-1)
            {
                for (int i = 0; i < 显示文本.状态文本.Length; i++)
                {
                    string item_string = "";

                    switch (PClass.Language)
                    {
                        case 0: item_string = 显示文本.状态文本[i].Txt0; break;
                        case 1: item_string = 显示文本.状态文本[i].Txt1; break;
                        case 2: item_string = 显示文本.状态文本[i].Txt2; break;
                        case 3: item_string = 显示文本.状态文本[i].Txt3; break;
                        case 4: item_string = 显示文本.状态文本[i].Txt4; break;
                        case 5: item_string = 显示文本.状态文本[i].Txt5; break;
                        case 6: item_string = 显示文本.状态文本[i].Txt6; break;
                        case 7: item_string = 显示文本.状态文本[i].Txt7; break;
                        // A Language outside 0–7 adds a blank entry rather than skipping one, so
                        // each item index still matches its state text index.
                        default: break;
                    }
                    CMenuStrip.Items.Add(item_string);
                }
                CMenuStrip.Show(P);//弹出式菜单，快捷菜单
                // Released once closed, after a click has been handled.
                CMenuStrip.Closed += (s, e) => CMenuStrip.BeginInvoke(new MethodInvoker(CMenuStrip.Dispose));

            }
            else CMenuStrip.Dispose();
        }
        private void CMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

            ContextMenuStrip cmss = (ContextMenuStrip)sender;
            UInt64 v = 0;
            // The index comes from the Selected flag, not e.ClickedItem; if no item is selected, v
            // stays 0. For example, clicking the third entry gives v = 2.
            for (int i = 0; i < cmss.Items.Count; i++)
            {
                if (cmss.Items[i].Selected == true) v = (UInt64)i;
            }
            if (STXT.状态切换条件.ToString() != "按序号值切换状态")
            {
                // An index past the state text array is sent unchanged as the raw index.
                if ((int)v < STXT.状态文本.Length)
                {
                    v = STXT.状态文本[(int)v].MinVal;
                }
            }
            DCON dc = new DCON();
            dc.SendValue(PID, AD, AT, v.ToString());
            // With this BType, the sent value also becomes the UI language, so a MinVal of 1 makes
            // later menus use Txt1.
            if (BT=="语言选择")
            {
                PClass.Language = (UInt32)v;
            }

         
        }
    }
}
