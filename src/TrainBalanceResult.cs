/*
 * Handles a pushed training-camp settlement for a role. It stops the role's training, turns the
 * pushed amounts into mail attachments with matching task records, and posts one mail to the role
 * when there is anything to attach.
 */
using ETModel;
using System;

namespace ETHotfix
{
    public class TrainBalanceResult : IPushHandler
    {
        /// <summary>
        /// Each handler instance resolves these localized mail texts once, when it is constructed.
        /// </summary>
        private readonly string Mail_CastleTrainCampTitle = Mail.Localize("Mail_CastleTrainCampTitle");
        private readonly string Mail_CastleTrainCampSettleContent = Mail.Localize("Mail_CastleTrainCampSettleContent");
        private readonly string Mail_CastleTrainCampContent = Mail.Localize("Mail_CastleTrainCampContent");

        public override string Name => nameof(TrainBalanceResult);

        public override async ETTask Run(Role role, DData args)
        {
            // Both amounts default to 0 when absent, and only positive values produce an
            // attachment and a task record.
            var score = args.QueryInt("s", 0);
            var item = args.QueryInt("f", 0);

            // Training stops even when both amounts are zero, in which case no mail is sent.
            role.CastleTrainCampInfo.StopTrain();
            DData[] bonuses = null;
            // Example: s=30 and f=0 skip this branch and take the next one, giving a one-element
            // array with 30 of ID_Score1135 and a senior task record of 30.
            if (score > 0 && item > 0)
            {
                bonuses = new DData[2];
                bonuses[0] = BonusInfo.Export(MainItemIdentity.ID_Score1135, score);
                bonuses[1] = BonusInfo.Export(MainItemIdentity.ID_Score1136, item);
                role.AddTaskRecord(TaskType.CastleTrainCampSenior, score);
                role.AddTaskRecord(TaskType.CastleTrainCampNormal, item);
            }
            else if (score > 0)
            {
                bonuses = new DData[1];
                bonuses[0] = BonusInfo.Export(MainItemIdentity.ID_Score1135, score);
                role.AddTaskRecord(TaskType.CastleTrainCampSenior, score);
            }
            else if (item > 0)
            {
                bonuses = new DData[1];
                bonuses[0] = BonusInfo.Export(MainItemIdentity.ID_Score1136, item);
                role.AddTaskRecord(TaskType.CastleTrainCampNormal, item);
            }
            if (bonuses != null)
            {
                // The flag b picks the content text; when it is absent, the settle content is
                // used.
                var content = args.QueryBoolean("b", false) ? Mail_CastleTrainCampContent : Mail_CastleTrainCampSettleContent;
                var mail = Mail.Personal.Create(Mail_CastleTrainCampTitle, content, null).
                    SetAttach(bonuses, "堡垒训练营", false).
                    SetSendTime(args.QueryLong("time", 0));
                MailComponentSystem.Post(mail, role.Guid);

            }
        }
    }
}
