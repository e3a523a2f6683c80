/*
 * Declares pushing one stored message entity to a list of member ids.
 */
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Ms.Notification;

public interface INotificationService
{
  Task PushMessage(List<long> targets, MsMessageEntity message);
}
