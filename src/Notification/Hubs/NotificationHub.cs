/*
 * SignalR hub with no methods. Server code pushes to clients through an IHubContext of this hub.
 */
using BelraNo.Ms.Notification.Data;

namespace BelraNo.Ms.Notification.Hubs;

[MsAuthorize]
public class NotificationHub : Hub<INotification>
{
}
