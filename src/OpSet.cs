using System;
using System.ComponentModel;

namespace GARSATEC
{
    /// <summary>
    /// 控件的开关功能：第 i 项功能用 地址[i]、PLC[i] 和 扩展[i]（写入值或功能参数）。
    /// </summary>
    [ToolboxItem(true)]
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public class OpSet
    {
        /// <summary>
        /// Values count from 0 in the listed order, so reordering the list changes the number each
        /// switch has.
        /// </summary>
        public enum SW : int
        {
            置位 = 0, 复位, 瞬动, 反转, 字加, 字减, 双字加, 双字减, 字写入, 双字写入, 多字写入, 字符串写入,
            下拉选择, 语言选择, 用户登录, 密码修改, 权限修改, 关闭程序, 最小化, 通讯配置,
            配方选择, 配方保存, 配方删除, 画面打印预览, 画面打印, 消息弹窗, 界面弹窗, 调用程序
        }
        SW[] sws = new SW[0];
        String[] ext = new String[0];
        String[] addrs = new String[0];
        uint[] plcs = new uint[0];
        String[] ACTADDR;

        public SW[] 开关 { get { return sws; } set { sws = value; } }
        public String[] 扩展 { get { return ext; } set { ext = value; } }
        /// <summary>
        /// A new address list clears the cache so ACT resolves again.
        /// </summary>
        public String[] 地址 { get { return addrs; } set { addrs = value; ACTADDR = null; } }
        public uint[] PLC { get { return plcs; } set { plcs = value; } }

        /// <summary>
        /// 第 i 项的实际地址，第一次取时通过 VAR.GADDR 解析。
        /// </summary>
        public string ACT(int i)
        {
            // The cache is rebuilt when the address count changes. PLC[i] must exist for every i.
            if (ACTADDR == null || ACTADDR.Length != 地址.Length) ACTADDR = new String[地址.Length];
            // Each entry is resolved once. Changing only PLC later does not refresh it.
            if (ACTADDR[i] == null) ACTADDR[i] = new VAR().GADDR((int)PLC[i], 地址[i]);
            return ACTADDR[i];
        }
        public override string ToString() { return String.Join(",", 开关); }
    }
}
