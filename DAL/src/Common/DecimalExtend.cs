using System;

namespace Common
{
    public static class DecimalExtend
    {
        /// <summary>
        /// 截断（不四舍五入）到两位小数：6.666 → 6.66
        /// </summary>
        public static decimal Cut2Digits(this decimal value)
        {
            return Math.Truncate(value * 100) / 100;
        }
    }

    public static class IntExtend
    {
        /// <summary>
        /// 服务器订单的整数 id 映射为固定的 Guid：同一 id 得到同一 Guid，不同 id 不相同。
        /// 版本位为 0，不会与 Guid.NewGuid()（版本 4）生成的本地订单 id 重复。
        /// </summary>
        public static Guid Int2Guid(this int id)
        {
            return new Guid(id, 0, 0, new byte[8]);
        }
    }
}
