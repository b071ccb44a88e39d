/*
 * Mirrors five Quality values, so casting between the two enums keeps their meaning.
 */
namespace ETModel
{
    /// <summary>
    /// 单位的初始品质（取值同 Quality）
    /// </summary>
    public enum UnitQuality
    {
        None = Quality.None,
        Blue = Quality.Blue,
        Purple = Quality.Purple,
        Orange = Quality.Orange,
        Red = Quality.Red,
    }
}
