namespace ETModel
{
    /// <summary>
    /// 星座的种类：技能星随图鉴分自动升级
    /// </summary>
    public enum ZodiacType
    {
        Attr = 0,
        SkillStar = 1,
    }
}
