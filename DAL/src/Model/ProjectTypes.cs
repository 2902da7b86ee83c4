namespace DAL.Model
{
    /// <summary>
    /// 马场或者酒店控制台项目类型枚举
    /// </summary>
    public enum ProjectTypes
    {
        /// <summary>
        /// 节点
        /// </summary>
        Node = 0,

        /// <summary>
        /// 预约项目
        /// </summary>
        AppointmentProject = 1,

        /// <summary>
        /// 教练
        /// </summary>
        Coach = 2,

        /// <summary>
        /// 马匹
        /// </summary>
        Horse = 3
    }
}
