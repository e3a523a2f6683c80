/*
 * Holds shared static registries of notification types and named service types, and resolves a
 * name to a notification service.
 */
namespace BelraNo.Ms.Notification;

internal static class InternalNotification
{
    internal static List<Data.NotificationTypeItem> Types = new();


    internal static Dictionary<string,Type> ServiceTypeMap = new();
    
    public static INotificationService? GetNotificationService(string name)
    {
        // An unregistered name throws KeyNotFoundException; a resolved object that isn't an
        // INotificationService yields null.
        return MkApp.GetService(ServiceTypeMap[name], null) as INotificationService;
    }
}
