/*
 * Describes one play service instance: its number within a service kind, the address of the area
 * server it runs on, and which districts have joined it.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 玩法服务：编号、所在区域服的地址与加入的区组
    /// </summary>
    public class PlayServiceConfig : IConfig
    {
        public int Id { get; set; }

        /// <summary>
        /// 同类服务中的序号
        /// </summary>
        public int No;

        /// <summary>
        /// 服务类别（同类服务相同）
        /// </summary>
        public int Service;

        /// <summary>
        /// 服务所在的区域服
        /// </summary>
        public InnerConfig Area;

        /// <summary>
        /// 加入此服务的区组
        /// </summary>
        public int[] Dists = Array.Empty<int>();

        /// <summary>
        /// The number of joined districts.
        /// </summary>
        public int Count => this.Dists.Length;

        /// <summary>
        /// Linear search over Dists.
        /// </summary>
        public bool IsDistJoin(int distId) => Array.IndexOf(this.Dists, distId) >= 0;

        /// <summary>
        /// Only Dists[0] counts as first. An empty Dists gives false for any id.
        /// </summary>
        public bool IsFirstDist(int distId) => this.Dists.Length > 0 && this.Dists[0] == distId;
    }

    public class PlayServiceConfigCategory : ConfigCategory<PlayServiceConfigCategory, PlayServiceConfig>
    {
    }
}
