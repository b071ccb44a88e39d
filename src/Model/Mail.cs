/*
 * Builds a mail as a data entity holding title, content, attachments, flags and send time, then
 * posts it to a role by guid through MailComponentSystem. Personal.Create stamps a new id and the
 * current game time, while Personal.Import loads given mail data under a new id. SetAttach,
 * SetImportant and SetSendTime return the mail, so they can be chained before Post. Localize reads
 * from a text table loaded once on first use.
 */
using System.Collections.Generic;
using ETHotfix;
using Newtonsoft.Json;

namespace ETModel
{
    /// <summary>
    /// 邮件：标题、正文、附件（道具 DData 数组），投递后存进角色的邮箱
    /// </summary>
    public class Mail : DEntity
    {
        /// <summary>
        /// Localization table shared by all mails, filled on the first Localize call and kept from
        /// then on.
        /// </summary>
        private static Dictionary<string, string> s_Texts;

        public long IID { get => this.m_Data.QueryLong("iid"); set => this.Set("iid", value); }

        public string Title { get => this.m_Data.QueryString("title"); set => this.Set("title", value); }

        public string Content { get => this.m_Data.QueryString("content"); set => this.Set("content", value); }

        /// <summary>
        /// Read from the "attach" key written by SetAttach.
        /// </summary>
        public DData[] Attach => this.m_Data.Query<DData[]>("attach");

        public bool Important => this.m_Data.QueryBoolean("important");

        public long SendTime => this.m_Data.QueryLong("time");

        /// <summary>
        /// 个人邮件
        /// </summary>
        public static class Personal
        {
            public static Mail Create(string display, string content)
            {
                Mail mail = new Mail { IID = IdGenerater.GenerateId(), Title = display, Content = content };
                mail.SetSendTime(DateMgr.Game.Now);
                return mail;
            }

            /// <summary>
            /// 正文带格式参数（args 为空时原样）
            /// </summary>
            public static Mail Create(string title, string content, object[] args)
            {
                // With null args the content is used as is; otherwise string.Format fills its
                // placeholders, so "{0} gold" with args {100} gives "100 gold".
                return Create(title, args == null ? content : string.Format(content, args));
            }

            public static Mail Import(DData data)
            {
                Mail mail = new Mail();
                // Imports what data.CopyData() returns, then overwrites iid with a new id so the
                // mail does not reuse the source's id.
                mail.Import(data.CopyData());
                mail.IID = IdGenerater.GenerateId();
                return mail;
            }
        }

        /// <summary>
        /// 取多语言文本（config/Localization.json），没有的键原样返回
        /// </summary>
        public static string Localize(string key)
        {
            if (s_Texts == null)
            {
                // Loads the table once; if no Localization text exists, an empty table is used and
                // every key comes back unchanged.
                s_Texts = ConfigHelper.ExistText("Localization")
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(ConfigHelper.GetText("Localization"))
                    : new Dictionary<string, string>();
            }
            // A null key returns null, and an unknown key returns the key itself.
            return key != null && s_Texts.TryGetValue(key, out string text) ? text : key;
        }

        public Mail SetAttach(DData[] attach, string logFrom)
        {
            this.Set("attach", attach);
            // The log source name is stored under "from", next to the attachments.
            this.Set("from", logFrom);
            return this;
        }

        public Mail SetAttach(List<BonusInfo> bonus, string from)
        {
            // Each bonus is exported to a DData before storing.
            return this.SetAttach(bonus.ConvertAll(b => b.Export()).ToArray(), from);
        }

        public Mail SetAttach(DData[] attach, string logFrom, bool important)
        {
            // When important is true the "important" flag is added; false only sets the
            // attachments and leaves an earlier flag in place.
            return important ? this.SetAttach(attach, logFrom).SetImportant() : this.SetAttach(attach, logFrom);
        }

        public Mail SetImportant()
        {
            this.Set("important", true);
            return this;
        }

        public Mail SetSendTime(long time)
        {
            this.Set("time", time);
            return this;
        }

        public bool Post(string guid)
        {
            // Delivery and the returned result are decided by MailComponentSystem.Post.
            return MailComponentSystem.Post(this, guid);
        }
    }
}
