namespace ETModel
{
    /// <summary>
    /// 集结竞技的本服擂台模块：名次 → 占据者 guid
    /// </summary>
    public class RallyMatchModule : ThemeModule
    {
        protected override ThemeModuleData CreateData() => new ThemeModuleData();
    }
}
