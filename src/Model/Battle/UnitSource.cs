/*
 * Source codes of a unit configuration, starting from None at 0; the values match the config's
 * Type field.
 */
namespace ETHotfix
{
    /// <summary>
    /// 单位来源（UnitDataCfg.Type）
    /// </summary>
    public enum UnitSource
    {
        None = 0,
        Boss = 1,
        Gene = 2,
    }
}
