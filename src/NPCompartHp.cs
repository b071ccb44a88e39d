/*
 * A condition node that compares the target's current Hp with a fixed value or with a percentage
 * of its MaxHp. The result follows Operator, and a missing or dead target or an unknown operator
 * gives false.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("98_废弃/判断对象血量")]
    public class NPCompartHp : NPImpactData
    {
        [Popup("GetConditionOpTypes", true)]
        [CustomLabel("比较")]
        public string Operator = "Equal";

        [CustomLabel("比较值")]
        public int Value;

        [CustomLabel("是否是百分比")]
        public bool IsPercent;

        public PopupValues<string> GetConditionOpTypes { get { return BehaviourHelper.ConditionOpTypes; } }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
            {
                return false;
            }

            int hp = target.Hp;
            // Integer math truncates: MaxHp 999 and Value 33 give 32967 / 100 = 329. A large MaxHp
            // times Value must stay within int range.
            int compareHp = IsPercent ? (target.MaxHp * Value / 100) : Value;
            switch (Operator)
            {
                case "Equal":
                    return hp == compareHp;
                case "NoEqual":
                    return hp != compareHp;
                case "Greater":
                    return hp > compareHp;
                case "Smaller":
                    return hp < compareHp;
                // Any operator string other than the four listed makes the condition false.
                default:
                    return false;
            }
        }
    }
}
