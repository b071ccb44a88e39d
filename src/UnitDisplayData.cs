/*
 * Pooled display data for a unit: body-part widths plus a model name chosen by level.
 * RefreshModels loads level-to-model pairs into GrowModel. RefreshConfigModel(level, model) starts
 * from the given model and may replace it with one of those entries. Dispose hands GrowModel back
 * to Pools.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class UnitDisplayData : Pool<UnitDisplayData>
    {
        public Fix64 CurWidth;
        public Fix64 BodyWidth;
        public Fix64 HeadWidth;
        public Fix64 MiddleWidth;
        public Fix64 ArmorWidth;
        public string ConfigModel { get; private set; }
        public Dictionary<int, string> GrowModel { get; private set; }

        public override void Dispose()
        {
            CurWidth = Fix64.zero;
            BodyWidth = Fix64.zero;
            HeadWidth = Fix64.zero;
            MiddleWidth = Fix64.zero;
            ArmorWidth = Fix64.zero;
            ConfigModel = null;
            
            Pools.Release(GrowModel);
            GrowModel = null;
            base.Dispose();
        }

        public void RefreshModels(int[] models)
        {
            // Expects flat pairs [level, model, ...] of even length: [10, 2001, 20, 2002] gives
            // {10: "2001", 20: "2002"}. An odd length reads past the end and throws.
            if (models.Length == 0)
            {
                return;
            }
            for (int i = 0; i < models.Length; i+=2)
            {
                if (GrowModel == null)
                {
                    GrowModel = Pools.GetDict<int, string>();
                }
                GrowModel[models[i]] = models[i + 1].ToString();
            }
        }

        public void RefreshConfigModel(string model)
        {
            ConfigModel = model;
        }

        public void RefreshConfigModel(int level, string model)
        {
            ConfigModel = model;
            if (GrowModel != null)
            {
                // Entries whose key is above level never replace ConfigModel. The lambda's return
                // value goes back to Foreach, which decides whether the walk goes on.
                GrowModel.Foreach((key, value) =>
                {
                    if (level < key)
                    {
                        return true;
                    }
                    ConfigModel = value;
                    return false;
                });
            }
        }
        public static UnitDisplayData Create()
        {
            UnitDisplayData data = Take();
            data.GrowModel = Pools.GetDict<int, string>();
            return data;
        }

        
    }
}
