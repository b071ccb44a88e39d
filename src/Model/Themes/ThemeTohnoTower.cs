namespace ETModel
{
    /// <summary>
    /// 远野之战：每关三颗星（按位记在 TohnoTowerFlag），前一关有星才开放下一关；ProgValue2 为今日已用的挑战次数
    /// </summary>
    public class ThemeTohnoTower : Theme
    {
        public ThemeTohnoTower(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        private static readonly ThemeFlag TohnoTowerFlag = new ThemeFlag("TohnoTowerFlag");

        public int GetTohnoTowerFlagValue(int no) => TohnoTowerFlag.Get(this, no);

        public void SetTohnoTowerFlagValue(int no, int value) => TohnoTowerFlag.Set(this, no, value);

        public bool CheckTohnoTowerUnlock(int no) => no <= 1 || this.GetTohnoTowerFlagValue(no - 1) != 0;
    }
}
