using System;
using System.Drawing;

namespace GARSATEC
{
    /// <summary>
    /// 配方选择：在 P 处列出配方供选择，TECH 是 开关功能 的扩展参数
    /// </summary>
    public class SELECT_TECHS
    {
        public SELECT_TECHS(Point P, string TECH)
        {
        }
    }
}
