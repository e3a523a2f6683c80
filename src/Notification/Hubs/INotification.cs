/*
 * Declares the single Message call that delivers notification data.
 */
using BelraNo.Ms.Notification.Data;

namespace BelraNo.Ms.Notification.Hubs;

public interface INotification
{
  Task Message(NotificationMsgData data);
}
