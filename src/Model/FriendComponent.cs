namespace ETModel
{
    /// <summary>
    /// 好友服务：处理其他服务器发来的好友切磋
    /// </summary>
    public class FriendComponent : SingleComponent<FriendComponent>
    {
    }
}
