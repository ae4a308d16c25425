using System;

namespace GARSATEC
{
    /// <summary>
    /// 配方的保存、删除和调用
    /// </summary>
    public class 配方
    {
        public void SAVE_TECH(string TECH)
        {
        }
        public void DEL_TECH(string TECH)
        {
        }
        public void CALL_TECH(string TECH, string NAME)
        {
        }
    }
}
