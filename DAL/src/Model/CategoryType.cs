namespace DAL.Model
{
    /// <summary>
    /// 分类种类
    /// </summary>
    public enum CategoryType
    {
        /// <summary>
        /// 本地
        /// </summary>
        Local,

        /// <summary>
        /// 线上
        /// </summary>
        Online,

        /// <summary>
        /// 点评
        /// </summary>
        DZDP
    }
}
