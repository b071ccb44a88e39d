/*
 * Builds activity mail texts by putting the activity name into the localized title and overflow
 * templates.
 */
namespace ETModel
{
    /// <summary>
    /// 活动邮件的文案（Localization 中的 Activity_Mail_Title / Activity_Mail_Overflow，{0} 为活动名）
    /// </summary>
    public static class ActivitiesConfig
    {
        public static string GetMailTitle(string name) => string.Format(Mail.Localize("Activity_Mail_Title"), name);

        public static string GetMailOverflow(string name) => string.Format(Mail.Localize("Activity_Mail_Overflow"), name);
    }
}
