using ETModel;

namespace ETHotfix
{
    public static class MailComponentSystem
    {
        /// <summary>
        /// 投递到 guid 对应角色的邮箱（记一条邮件流水）
        /// </summary>
        public static bool Post(Mail mail, string guid)
        {
            Player player = SingleComponent<PlayerComponent>.Instance?.Get(guid.UID());
            if (player == null)
            {
                Log.Error($"邮件投递失败，找不到角色：{guid}");
                return false;
            }
            Log.Event("mail", $"{guid} {mail.GetReadOnlyData().ToJson()}");
            player.Role.Mails.New(mail.IID.UID(), mail.GetReadOnlyData());
            return true;
        }
    

        /// <summary>
        /// 其他服务器发来的邮件 {guid 收件人, mail 邮件数据}：以新 iid 投递
        /// </summary>
        public static async ETTask MSG_G2G_SEND_MAIL(MailComponent self, DData args)
        {
            DData mail = args.QueryData("mail");
            if (mail == null)
            {
                Log.Error($"邮件数据为空：{args}");
                return;
            }
            Post(Mail.Personal.Import(mail), args.QueryString("guid"));
        }
    }
}
