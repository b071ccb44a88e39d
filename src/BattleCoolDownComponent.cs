/*
 * Battle cooldown timers grouped first by a long id and then by name. BattleCoolDownComponent
 * hooks its Update to the frame timer's BattleFrameUpdate in Awake, and each tick advances every
 * CoolDownInfo. A CoolDownInfo counts down from its interval and fires OnComplete once when it
 * runs out. Finished timers stay stored and are skipped until Reset starts them again.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CoolDownInfo
    {
        public event CoolDownComplete OnComplete;

        public string Name { get; }
        public float Interval { get; }
        public float RemainTime { get; private set; }
        public bool IsDone { get; private set; }

        public CoolDownInfo(string name, float interval)
        {
            Name = name;
            Interval = interval;
            RemainTime = interval;
            IsDone = false;
        }

        /// <summary>
        /// A negative offset adds time back, and the result is clamped to [0, Interval]. This never
        /// sets IsDone, so a timer pushed to 0 completes on its next Update.
        /// </summary>
        public void OffSet(float offset)
        {
            RemainTime -= offset;
            RemainTime = System.Math.Max(RemainTime, 0);
            RemainTime = System.Math.Min(RemainTime, Interval);
        }
        
        public void Reset()
        {
            RemainTime = Interval;
            IsDone = false;
        }

        public void Update()
        {
            if(IsDone)
            {
                return;
            }
            // Fixed step of 0.2 per call: an interval of 0.5 goes 0.3, 0.1, -0.1 and completes on
            // the third update.
            RemainTime -= 0.2f;
            if (RemainTime <= 0)
            {
                IsDone = true;
                OnComplete?.Invoke(this);
            }
        }
    }


    public class BattleCoolDownComponent : BattleComponent
    {
        public Dictionary<long, Dictionary<string, CoolDownInfo>> CoolDownInfos = new Dictionary<long, Dictionary<string, CoolDownInfo>>();

        public BattleFrameTimerComponent BattleFrame;
        
        public void Awake(BattleFrameTimerComponent battleFrame)
        {
            BattleFrame = battleFrame;
            // Timers only advance through this subscription, so they stay frozen until Awake has
            // run.
            BattleFrame.BattleFrameUpdate += Update;
        }

        protected override void OnDisposed()
        {
	        CoolDownInfos.Clear();
	        CoolDownInfos = null;
        }
        
        private void Update()
        {
            // OnComplete handlers run inside this enumeration, so adding or removing timers from a
            // handler makes the enumeration throw.
            foreach (KeyValuePair<long,Dictionary<string,CoolDownInfo>> keyValuePair in CoolDownInfos)
            {
                foreach (KeyValuePair<string,CoolDownInfo> pair in keyValuePair.Value)
                {
                    pair.Value?.Update();
                }    
            }
            
        }

        public CoolDownInfo AddCoolDownInfo(long id, string name, float interval, CoolDownComplete onComplete = null)
        {
            CoolDownInfo info = new CoolDownInfo(name, interval);
            info.OnComplete += onComplete;
            return AddCoolDownInfo(id, info);
        }
        
        public CoolDownInfo AddCoolDownInfo(long id, CoolDownInfo info)
        {
            if (CoolDownInfos.TryGetValue(id, out Dictionary<string, CoolDownInfo> dict))
            {
                // Dictionary.Add throws if this id already has a timer with the same name.
                dict.Add(info.Name, info);
            }
            else
            {
                CoolDownInfos.Add(id, new Dictionary<string, CoolDownInfo>
                {
                    {info.Name, info}
                });
            }
            return info;
        }

        public CoolDownInfo GetCoolDownInfo(long id, string name)
        {
	        if (!CoolDownInfos.TryGetValue(id, out Dictionary<string, CoolDownInfo> dict))
            {
	            return null;
            }

	        if (!dict.TryGetValue(name, out CoolDownInfo info))
	        {
		        return null;
	        }

	        return info;
        }
    }
}
