/*
 * Pushes a stored message to connected clients through the notification hub, addressing users by
 * their id strings. The payload carries the message type, the id, the title as the intro, and the
 * recipient id. A sender profile is added after a lookup, but only when a sender id is set.
 */
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Notification.Data;
using BelraNo.Ms.Notification.Hubs;
using SqlSugar;

namespace BelraNo.Ms.Notification;

[NotificationTypeAttribute(Desc = "系统通知")]
public class MsNotificationService : INotificationService
{
    public ISqlSugarClient DbClient { get; set; }
    public IHubContext<NotificationHub, INotification> MessageNotificationHub { get; set; }


    public MsNotificationService(ISqlSugarClient dbClient, IHubContext<NotificationHub, INotification> messageNotificationHub)
    {
        DbClient = dbClient;
        MessageNotificationHub = messageNotificationHub;
    }

    /// <summary>
    /// 推送消息
    /// </summary>
    /// <param name="targets"></param>
    /// <param name="message"></param>
    public async Task PushMessage(List<long> targets, MsMessageEntity message)
    {
        // SignalR matches users by string identifier, so 42 becomes "42". A user is reached only
        // if their SignalR user identifier equals that string.
        string[] targetsConnection = targets.Select(id => id.ToString()).ToArray();
        var client = MessageNotificationHub.Clients.Users(targetsConnection);

        var notificationData = new NotificationMsgData()
        {
            Type = message.Type,
            MessageId = message.Id,
            Intro = message.Title,
        };

        // Without a SenderId, Sender stays null. When a SenderId is set, the sender's account name
        // fills NickName.
        if (message.SenderId != null)
            notificationData.Sender = await DbClient.Queryable<MsAccount>().Where(item => item.Id == message.SenderId)
                .Select(item => new NotificationSender()
                {
                    Id = item.Id,
                    NickName = item.Account,
                    Avatar = item.Avatar,
                }).FirstAsync();

        notificationData.RecId = message.RecId;

        // A single call sends to every listed user. Users with no open connection receive nothing.
        await client.Message(notificationData);
    }
}
