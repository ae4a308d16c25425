using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GARSATEC
{
    /// <summary>
    /// 配方选择：在 P 处列出配方供选择，TECH 是 开关功能 的扩展参数（"名称地址,长度,配方表"）。
    /// 选中的名称写到名称地址，并调用该配方。
    /// </summary>
    public class SELECT_TECHS
    {
        ContextMenuStrip CMenuStrip = new ContextMenuStrip();
        public SELECT_TECHS(Point P, string TECH)
        {
            string[] STR = TECH.Split(',');
            int LEN;
            // Returns without showing a menu if TECH has fewer than three fields, the length is
            // not a number, or the recipe folder does not exist.
            if (STR.Length < 3 || !Int32.TryParse(STR[1], out LEN) || !Directory.Exists(配方.DIR + STR[2])) return;
            CMenuStrip.ShowImageMargin = false;
            string[] FS = Directory.GetFiles(配方.DIR + STR[2], "*.txt");
            // The files are sorted so the menu lists recipes in name order.
            Array.Sort(FS);
            foreach (string F in FS)
            {
                string NA = Path.GetFileNameWithoutExtension(F);
                CMenuStrip.Items.Add(NA, null, (s, e) =>
                {
                    // 补 0 到名称长度，旧名称的字不留下
                    DCON.Send_Control(0, STR[0], "字符串写入", NA.PadRight(LEN, '\0'));
                    // The name is written before the recipe is called.
                    new 配方().CALL_TECH(STR[2], NA);
                });
            }
            CMenuStrip.Show(P);//弹出式菜单
        }
    }
}
