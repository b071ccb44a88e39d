/*
 * Maps each dress row to a unit and a SaveKey; the category reports the largest SaveKey in the
 * table, or 0 when the table is empty.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 单位时装：SaveKey 为在 PlayerProfile.HaveDress 中的位
    /// </summary>
    public class UnitDressConfig : IConfig
    {
        public int Id { get; set; }

        public int UnitId { get; set; }

        public int SaveKey { get; set; }
    }

    public class UnitDressConfigCategory : ConfigCategory<UnitDressConfigCategory, UnitDressConfig>
    {
        public int GetMaxSaveKey() => this.Values.Select(c => c.SaveKey).DefaultIfEmpty(0).Max();
    }
}
