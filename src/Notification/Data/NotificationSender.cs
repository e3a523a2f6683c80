namespace BelraNo.Ms.Notification.Data;

/// <summary>
/// Only public profile fields are sent to receivers.
/// </summary>
public class NotificationSender
{
    /// <summary>
    /// 发送者id
    /// </summary>
    public long Id { get; set; }
    /// <summary>
    /// 发送者昵称
    /// </summary>
    public string? NickName { get; set; }
    /// <summary>
    /// 发送者头像
    /// </summary>
    public string? Avatar { get; set; }
}
