using ETModel;

namespace ETHotfix
{
    public static class MailComponentSystem
    {
        /// <summary>
        /// 投递到 guid 对应角色的邮箱
        /// </summary>
        public static bool Post(Mail mail, string guid)
        {
            Player player = SingleComponent<PlayerComponent>.Instance?.Get(guid.UID());
            if (player == null)
            {
                Log.Error($"邮件投递失败，找不到角色：{guid}");
                return false;
            }
            player.Role.Mails.New(mail.IID.UID(), mail.GetReadOnlyData());
            return true;
        }
    }
}
