using System;

namespace GARSATEC
{
    /// <summary>
    /// 画面打印
    /// </summary>
    public class 打印机
    {
        /// <summary>
        /// 打印 CS 指定的画面，preview 为 true 时只预览
        /// </summary>
        public void Printk(string CS, bool preview)
        {
        }
    }
}
