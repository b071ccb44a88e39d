/*
 * Records pushes locally: each push with a non-empty token is appended to Sent and written to the
 * log, and nothing goes over a network.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 不经网络的推送服务：推送只写入日志并留下记录
    /// </summary>
    public class NonePushNotification
    {
        /// <summary>
        /// 已推送的（设备令牌, 标题, 内容）
        /// </summary>
        public readonly List<(string token, string title, string content)> Sent = new List<(string, string, string)>();

        public void Push(string token, string title, string content)
        {
            // A null or empty token is skipped, with no record and no log line.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            this.Sent.Add((token, title, content));
            Log.Info($"[Push] {token}: {title} {content}");
        }

        public void Push(List<string> tokens, string title, string content)
        {
            // Each token goes through the single-token Push, so empty entries are skipped one at a
            // time; a null list throws.
            foreach (string token in tokens)
            {
                this.Push(token, title, content);
            }
        }
    }
}
