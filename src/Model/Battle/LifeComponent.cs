/*
 * Holds current HP; FixHp clamps negative input to zero, so CurHp never goes below zero.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位生命
    /// </summary>
    public class LifeComponent : Component
    {
        public int CurHp { get; private set; }

        public void FixHp(int hp)
        {
            this.CurHp = hp < 0 ? 0 : hp;
        }
    }
}
