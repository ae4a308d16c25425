using System;

namespace GARSATEC
{
    /// <summary>
    /// 授权，CONFIG.START 时创建：运行限制生效时在主画面上提示限制方式和地址（3 秒）
    /// </summary>
    public class LICENSE
    {
        public LICENSE()
        {
            // The hint needs an address longer than one character and a type other than 无效; it
            // shows at (10,10) for 3000 ms.
            if (CONFIG.limits.地址.Length > 1 && CONFIG.limits.限制类型 != limits.LimitType.无效)
            {
                PClass.Tip.Show("运行限制：" + CONFIG.limits.限制类型 + " " + CONFIG.limits, PClass.CTRL, 10, 10, 3000);
            }
        }
    }
}
