namespace DAL.Model
{
    /// <summary>
    /// 打印编号（PrintNumber.type）的种类；本地订单小票由程序以 CategoryType.Local 记录
    /// </summary>
    public enum PrintType
    {
        Ticket = CategoryType.Local
    }
}
