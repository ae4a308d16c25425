using System;

namespace GARSATEC
{
    /// <summary>
    /// 授权，CONFIG.START 时创建
    /// </summary>
    public class LICENSE
    {
        public LICENSE()
        {
        }
    }
}
