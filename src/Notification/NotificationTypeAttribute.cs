/*
 * Attribute for a notification service class that gives its display label and an optional key in
 * place of the name-derived one.
 */
namespace BelraNo.Ms.Notification
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class NotificationTypeAttribute : Attribute
    {
        public required string Desc { get; set; }

        public string Key { get; set; }
    }
}
