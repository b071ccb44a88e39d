/*
 * A data node that records a unit for the current release. With IsNum off it calls RecordUnit with
 * the IsRecord and IsMain flags. With IsNum on it adds one to a per-unit counter in the release
 * data that RuntimeTree.GetReleaseData returns for IsMain. IsSelf turns on IsSelfTarget.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("6_数据/记录单位")]
    public class NPRecordUnit: NPImpactData
    {
        [CustomLabel("是否记录")]
        public bool IsRecord = false;

        [CustomLabel("记录次数")]
        public bool IsNum = false;

        [CustomLabel("是否主技能记录")]
        public bool IsMain = false;
        [CustomLabel("是否释放者")]
        public bool IsSelf = false;

        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // The RecordUnit path runs before the UnAvailable and null checks, so it gets the
            // target even when it is null.
            if (IsNum == false)
            {
                RecordUnit(target, IsRecord, IsMain);
                return true;
            }
            if (UnAvailable)
            {
                return false;
            }
            if (target == null)
            {
                return true;
            }
            // IsMain picks whose release data holds the count. If there is none, the count is
            // skipped but the node still succeeds.
            DData releaseData = RuntimeTree.GetReleaseData(IsMain);
            if (releaseData == null)
            {
                return true;
            }
            // Each unit gets its own key made of "R_" and its Id2Key, and each run adds 1.
            releaseData.AddInt($"R_{target.Id2Key}", 1);
            return true;
        }
    }
}
