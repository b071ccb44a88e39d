namespace ETModel
{
    /// <summary>
    /// 配置表的一行
    /// </summary>
    public interface IConfig
    {
        int Id { get; set; }
    }
}
