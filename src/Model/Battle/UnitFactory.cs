/*
 * Re-attaches a fresh AI component to a unit's Logic, removing any existing one first so a unit
 * never carries two.
 */
namespace ETHotfix
{
    public static class UnitFactory
    {
        /// <summary>
        /// 给单位（重新）装上行为
        /// </summary>
        public static void Create(SubUnit unit, UnitType unitType)
        {
            unit.Logic.RemoveComponent<UnitAIComponent>();
            unit.Logic.AddComponent<UnitAIComponent>();
        }
    }
}
