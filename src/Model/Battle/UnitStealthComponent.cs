/*
 * Makes a unit unselectable for a fixed time. It takes a select block on the unit and schedules
 * that block's release on the battle's frame timer, and InStealth keeps stealth from stacking.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 隐身：进入后 CommonConfig.StealthTime 秒内不可被选中
    /// </summary>
    public class UnitStealthComponent : Component
    {
        public bool InStealth { get; private set; }

        public async ETTask EnterStealth()
        {
            SubUnit unit = this.Parent?.Parent as SubUnit;
            // Entering again while already stealthed does nothing, and the running timer is not
            // extended.
            if (unit == null || this.InStealth)
            {
                return;
            }
            this.InStealth = true;
            unit.AddCanSelect();
            BattleFrameTimerComponent timer = unit.BattleField.FrameTimer;
            // The deadline is absolute: the frame timer's current fixed time plus StealthTime in
            // milliseconds.
            timer.Delay(timer.FixedMSTime + CommonConfig.StealthTime.MilliSec(), () =>
            {
                // Releases the single block taken by AddCanSelect above, then clears the flag.
                unit.ReleaseCanSelect(1);
                this.InStealth = false;
            });
            await ETTask.CompletedTask;
        }
    }
}
