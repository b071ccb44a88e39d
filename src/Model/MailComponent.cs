namespace ETModel
{
    /// <summary>
    /// 邮件服务：其他服务器发来的邮件由它投递到角色邮箱
    /// </summary>
    public class MailComponent : SingleEntity<MailComponent>
    {
    }
}
