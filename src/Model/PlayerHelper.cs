namespace ETModel
{
    /// <summary>
    /// 堡垒等级经验
    /// </summary>
    public class PlayerHelper : SingleComponent<PlayerHelper>
    {
    }
}
