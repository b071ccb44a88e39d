/*
 * Behaviour-tree node that describes a counted bar display through its fields: a unit attribute
 * key, a prefab, a full-state effect, a maximum, a buff id and skin prefixes. Execute only returns
 * true, so the node contributes its data and the asset list that GetAllModels builds from Prefab,
 * FullEffect and Skins.
 */
using System;
using System.Collections.Generic;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/血条计数")]
    public class NPBarNum : NPImpactData
    {
        [CustomLabel("属性值")]
        public string Key;

        [CustomLabel("预制")]
        public string Prefab;

        [CustomLabel("满特效")]
        public string FullEffect;

        [CustomLabel("最大值")]
        public int MaxValue;

        [CustomLabel("自动隐藏")]
        public bool AutoHide;

        [CustomLabel("BuffId（层数）")]
        public int BuffId;

        [CustomLabel("是否释放者")]
        public bool IsSelf;
            
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "皮肤支持")]
        public StringList Skins = new StringList();

        /// <summary>
        /// Copies IsSelf into the inherited IsSelfTarget flag when the node initialises.
        /// </summary>
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
                return true;
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// Both base names are added as they are, even when null or empty. Each skin prefix is then
        /// joined to each non-empty base name. For Skins "A_", Prefab "Bar" and an empty
        /// FullEffect, the list is "Bar", "" and "A_Bar".
        /// </summary>
        public override List<string> GetAllModels()
        {
            List<string> list = new List<string>();
            list.Add(Prefab);
            list.Add(FullEffect);
            if(Skins != null && Skins.Count > 0)
            {
                for (int i = 0; i < Skins.Count; i++)
                {
                    if(string.IsNullOrEmpty(Prefab) == false)
                    {
                        list.Add(Skins[i] + Prefab);
                    }
                    if(string.IsNullOrEmpty(FullEffect) == false)
                    {
                        list.Add(Skins[i] + FullEffect);
                    }
                }
            }
            return list;
        }

        public override List<string> GetSkins()
        {
            return Skins.List;
        }
    }
}
