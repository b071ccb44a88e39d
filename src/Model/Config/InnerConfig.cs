namespace ETModel
{
    /// <summary>
    /// 服务器之间通信的地址
    /// </summary>
    public class InnerConfig
    {
        public string InnerIPPort;
    }
}
