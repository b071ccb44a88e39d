/*
 * Loads the dice map JSON for each configured chapter and builds a matching A* grid in which every
 * map node is walkable, storing both under the key that DiceMapLvInfo.GetKey derives from the
 * chapter. Awake also points DiceMapInfoExtension.GetLvInfo at this lookup, so map info resolves
 * only after this component has awoken. GetRandomGrid rolls a move over a level's node indices and
 * wraps the result past MaxIndex.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	[ObjectSystem]
	public class DiceMapHelperAwakeSystem : AwakeSystem<DiceMapHelper>
	{
		public override void Awake(DiceMapHelper self)
		{
			self.Awake();
		}
	}

	public class DiceMapHelper : Component
	{
		public static DiceMapHelper Instance;
		
		private Dictionary<int, DiceMapLvInfo> m_MapInfos;
		private Dictionary<int, AStarPathComponent> m_Paths;

		//测试用骰子数
		public int DiceNumDebug = 0;
		
		public void Awake()
		{
			Instance = this;
			m_MapInfos = new Dictionary<int, DiceMapLvInfo>();
			m_Paths = new Dictionary<int, AStarPathComponent>();
			foreach (int chapter in DiceMapLevelConfigCategory.Instance.GetKeys())
			{
				// Chapters that share a key share one map, and a later chapter overwrites the
				// earlier entry; chapters with no text file are skipped.
				var mapkey = DiceMapLvInfo.GetKey(chapter);
				string path = $"DiceMap/Dice_{mapkey}";
				if (ConfigHelper.ExistText(path))
				{
					var lvInfo = JsonHelper.FromJson<DiceMapLvInfo>(ConfigHelper.GetText(path));
					m_MapInfos[mapkey] = lvInfo;

					var aStarPath = ComponentFactory.Create<AStarPathComponent>();
					aStarPath.InitMap(AStarType.Obstacle);
					foreach (var node in lvInfo.Nodes.Values)
					{
						var coord = node.Coordinate();
						aStarPath.AddMapNode(coord, AStarNodeType.Walk, null, 0);
					}
					m_Paths[mapkey] = aStarPath;
				}
			}
			
			DiceMapInfoExtension.GetLvInfo = GetMapInfo;
		}

		protected override void OnDisposed()
		{
			base.OnDisposed();
			m_MapInfos = null;
			if (m_Paths != null)
			{
				foreach (var path in m_Paths.Values)
				{
					path.Dispose();
				}

				m_Paths = null;
			}
		}

		/// <summary>
		/// Takes an already derived map key, not a chapter.
		/// </summary>
		public DiceMapLvInfo GetMapInfo(int map)
		{
			if (m_MapInfos != null && m_MapInfos.ContainsKey(map))
			{
				return m_MapInfos[map];
			}

			return null;
		}

		public AStarPathComponent GetPathComponent(int chapter)
		{
			var key = DiceMapLvInfo.GetKey(chapter);
			if (m_Paths != null && m_Paths.ContainsKey(key))
			{
				// The same instance is returned on every call, so any enable filter set on it
				// earlier is cleared before it is handed out.
				m_Paths[key].SetEnableFunc(null);
				return m_Paths[key];
			}

			return null;
		}
		
		public (int newIndex, int diceNum, int realDiceNum, bool isMore) GetRandomGrid(Role role, DiceMapLvInfo lvInfo, int index, 
			int mustRoll, DiceMapMysteryType mysteryType = DiceMapMysteryType.None, int num = 6)
		{
			List<int> weights = new List<int>();
			List<int> morelist = new List<int>();
			bool hasMore = false;
			int step = 1;
			if (mysteryType == DiceMapMysteryType.MoreRoll)
			{
				// With MoreRoll, each candidate moves step times the face value, where step is the
				// first sub-argument of event config 703.
				step = DiceMapRandomEventConfigCategory.Instance.Get(703).SubArgs[0];
			}

			for (int i = 1; i <= num; i++)
			{
				int nextIndex = 0;
				int next = (i * step);
				// Wraps past the last index: with MaxIndex 20, index 18 and a move of 3, 21 % 20
				// gives 1, while landing exactly on 20 is kept.
				if (next + index > lvInfo.MaxIndex)
				{
					nextIndex = (next + index) % lvInfo.MaxIndex;
				}
				else
				{
					nextIndex = next + index;
				}
				
				var config = DiceMapEventConfigCategory.Instance.Get(lvInfo.GetNode(nextIndex).Config);
				int type = config.Type;
				if (mysteryType == DiceMapMysteryType.ToEvent)
				{
					var node = role.DiceMapNodeContainer.GetNode(DiceMapInfoExtension.GetMapLevel(role.DiceMapInfo), nextIndex);
					if (type == 99)
					{
						type = node.RandomEvent;
					}
					// Normal node types get zero weight, so ToEvent lands only on other events; if
					// every candidate is normal, the plain weights are used instead.
					if (CommonConfig.DiceMapNormalType.Contains(type))
					{
						morelist.Add(0);
					}
					else
					{
						hasMore = true;
						morelist.Add(config.Weight);
					}
				}
				weights.Add(config.Weight);
			}

			int realNum = 1;
			bool isMore = false;
			if (weights.Count == 0)
			{
				Log.Error($"随机骰子列表为空，触发了{mysteryType}，请检查地图");
			}
			else if (mysteryType == DiceMapMysteryType.ToEvent && hasMore)
			{
				realNum = RandomX.I.Select(morelist) + 1;
				isMore = true;
			}
			else
			{
				realNum = step * (RandomX.I.Select(weights) + 1);
			}
			if (mustRoll > 0)
			{
				// A forced roll ignores step, so realDiceNum equals mustRoll.
				realNum = mustRoll;
				step = 1;
			}
			else if (DiceNumDebug > 0)
			{
				realNum = step * DiceNumDebug;
			}

			// The same wrap rule gives the landing index, and realDiceNum divides the step back
			// out, so step 2 with realNum 6 gives 3.
			return (realNum + index > lvInfo.MaxIndex ? (realNum + index) % lvInfo.MaxIndex : index + realNum, realNum, realNum / step, isMore);
		}
	}
}
