namespace ETModel
{
    /// <summary>
    /// 服务器之间的消息号（APlayServiceProxy 以数字发送 7010-7028）
    /// </summary>
    public enum GameMessage : ushort
    {
        G2G_QUERY_PALYER = 7010,
        G2G_SEND_MAIL = 7011,
        G2G_FRIEND_DUEL = 7012,
        G2G_CLEAR_LOG_RECORD = 7013,
        G2G_PLAYER_PUSH = 7016,
        G2G_ROLE_MESSAGE = 7019,
        G2G_HORN_ROLE = 7020,
        G2G_HORN_SERVER = 7021,
        G2G_LOG_RECORD = 7022,
        G2G_ROLE_NOTICE = 7023,
        G2G_ROLE_CONFIRM = 7024,
        G2G_ROLE_OPTION = 7025,
        G2G_ROLE_TEAM = 7026,
        G2G_ROLE_TEAM_POWER = 7027,
        G2G_ROLE_ATTRIB = 7028,

        AS2G_RANK_BALANCE = 7101,
        AS2G_RANK_BALANCE_DIST = 7102,
        AS2G_RANK_INSERT = 7103,
        AS2G_RANK_BATCH_INSERT = 7104,
        AS2G_PUSHNOTIFACTION = 7105,
    }
}
