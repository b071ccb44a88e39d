/*
 * Numbered marquee kinds sent to the client, which picks its text from the number, so each value's
 * number has to match what the client uses. Values run without gaps from 1 to 14, with None at 0.
 */
namespace ETModel
{
    /// <summary>
    /// 跑马灯类型（客户端按它选文案）
    /// </summary>
    public enum HornType
    {
        None = 0,
        ThemeDraw = 1,
        DrawSelfPurple = 2,
        HeroGrow = 3,
        ShapeDraw = 4,
        RemnantDraw = 5,
        TohnePass = 6,
        SoulStone = 7,
        IceSnowDraw = 8,
        SpringOutingDraw = 9,
        WishDraw = 10,
        WishDraw2 = 11,
        RallyMatchReplace = 12,
        CastleTrainCampDrawLow = 13,
        CastleTrainCampDrawHight = 14,
    }
}
