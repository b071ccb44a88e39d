namespace ETModel
{
    /// <summary>
    /// 英魂（各方案）
    /// </summary>
    public class HeroSpiritContainer : DContainer<HeroSpiritEns>
    {
    }
}
