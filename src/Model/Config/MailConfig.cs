/*
 * Unlock mail rows and a category that groups them by unlock type. EndInit puts every row into a
 * bucket by UnlockType and sorts each bucket by UnlockValue, breaking ties by Id, so
 * GetUnlockMails returns an ordered list. Export turns one row into read-only mail data with a
 * localized title, localized content and an attachment.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 解锁邮件：UnlockType 条件达到 UnlockValue 时发一次；Attach 为（道具 id, 数量）对
    /// </summary>
    public class MailConfig : IConfig
    {
        public int Id { get; set; }
        public int UnlockType { get; set; }
        public int UnlockValue { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public int[] Attach { get; set; }

        public DData Export()
        {
            // Title and Content go through Mail.Localize before the personal mail is built. The
            // attachment is exported from the Attach pairs and tagged with the unlock-mail label.
            return Mail.Personal.Create(Mail.Localize(this.Title), Mail.Localize(this.Content))
                .SetAttach(BonusInfo.Export(this.Attach), "解锁邮件")
                .GetReadOnlyData();
        }
    }

    public class MailConfigCategory : ConfigCategory<MailConfigCategory, MailConfig>
    {
        private readonly Dictionary<int, List<MailConfig>> m_UnlockMails = new Dictionary<int, List<MailConfig>>();

        protected override void EndInit()
        {
            // Cleared so a reload rebuilds the groups from scratch.
            this.m_UnlockMails.Clear();
            foreach (MailConfig config in this.Values)
            {
                if (!this.m_UnlockMails.TryGetValue(config.UnlockType, out List<MailConfig> list))
                {
                    this.m_UnlockMails[config.UnlockType] = list = new List<MailConfig>();
                }
                list.Add(config);
            }
            foreach (List<MailConfig> list in this.m_UnlockMails.Values)
            {
                // An equal UnlockValue falls back to Id. Rows (10, id 7), (5, id 9) and (10, id 3)
                // sort as ids 9, 3, 7.
                list.Sort((a, b) => a.UnlockValue != b.UnlockValue ? a.UnlockValue.CompareTo(b.UnlockValue) : a.Id.CompareTo(b.Id));
            }
        }

        /// <summary>
        /// 某解锁类型的邮件，按解锁值从小到大
        /// </summary>
        public List<MailConfig> GetUnlockMails(int unlockType)
        {
            // Returns the cached list itself rather than a copy, so changing it changes the cache.
            // An unknown type gives null.
            return this.m_UnlockMails.TryGetValue(unlockType, out List<MailConfig> list) ? list : null;
        }
    }
}
