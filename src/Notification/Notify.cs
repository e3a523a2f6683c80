/*
 * Keeps a list of notification types and a map from key to implementation type. It fans a message
 * out to every requested type concurrently.
 */
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Notification.Data;

namespace BelraNo.Ms.Notification;

/// <summary>
/// 通知中心
/// </summary>
public static class Notify
{
    /// <summary>
    /// 通知类型
    /// </summary>
    internal static List<NotificationTypeItem> Types = [];

    /// <summary>
    /// 通知类型服务实现类Map
    /// </summary>
    internal static Dictionary<string, Type> ServiceTypeMap = [];

    /// <summary>
    /// 向指定接收人发送消息
    /// </summary>
    /// <param name="types"></param>
    /// <param name="targets"></param>
    /// <param name="message"></param>
    public static async Task PushMessage(string[] types, List<long> targets, MsMessageEntity message)
    {
        // All pushes run concurrently. If one fails, the combined task faults only after the rest
        // have finished.
        await Task.WhenAll(types.Select(async name =>
        {
            // A key missing from ServiceTypeMap throws KeyNotFoundException, which faults the
            // whole push.
            var service = MkApp.GetService(ServiceTypeMap[name]);
            // A resolved service that does not implement INotificationService is skipped without
            // error.
            if (service is INotificationService notificationService)
            {
                await notificationService.PushMessage(targets, message);
            }
        }));
    }
}
