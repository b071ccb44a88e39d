/*
 * Public profile entity whose properties map one to one onto keys in its backing data. PvpPower is
 * the only computed value: it is read from the owning domain and gives 0 when there is none.
 * Relics accepts an int[] already held in the data, or else one converted by QueryIntArray.
 */
namespace ETModel
{
    /// <summary>
    /// 形象：其他玩家看到的信息
    /// </summary>
    public class FigureInfo : DEntity
    {
        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        public int DistId { get => this.m_Data.QueryInt("DistId"); set => this.Set("DistId", value); }

        public int TitleLevel { get => this.m_Data.QueryInt("TitleLevel"); set => this.Set("TitleLevel", value); }

        public int Icon { get => this.m_Data.QueryInt("Icon"); set => this.Set("Icon", value); }

        public int Frame { get => this.m_Data.QueryInt("Frame"); set => this.Set("Frame", value); }

        /// <summary>
        /// 对战时展示的战力：角色的最高战力
        /// </summary>
        public long PvpPower => this.Domain?.MaxPower ?? 0;

        /// <summary>
        /// Title is kept apart from TitleLevel under its own key.
        /// </summary>
        public int Title { get => this.m_Data.QueryInt("Title"); set => this.Set("Title", value); }

        /// <summary>
        /// 全区最强英雄
        /// </summary>
        public int ZoneHero { get => this.m_Data.QueryInt("ZoneHero"); set => this.Set("ZoneHero", value); }

        /// <summary>
        /// 各势力最强英雄：{势力: 单位 id}
        /// </summary>
        public DData RaceHeros { get => this.m_Data.QueryData("RaceHeros"); set => this.Set("RaceHeros", value); }

        /// <summary>
        /// 展示的遗物（RelicConfig.BuildFigure），按等级从高到低
        /// </summary>
        public int[] Relics { get => this.m_Data.Query("Relics") as int[] ?? this.m_Data.QueryIntArray("Relics"); set => this.Set("Relics", value); }

        /// <summary>
        /// 城堡外形
        /// </summary>
        public int Shape { get => this.m_Data.QueryInt("Shape"); set => this.Set("Shape", value); }
    }
}
