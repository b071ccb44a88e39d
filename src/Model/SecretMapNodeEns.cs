namespace ETModel
{
    /// <summary>
    /// 秘境节点
    /// </summary>
    public class SecretMapNodeEns : DEntity
    {
    }
}
