namespace BelraNo.Ms.Notification.Data;

/// <summary>
/// 通知类型
/// </summary>
public class NotificationTypeItem
{
    /// <summary>
    /// 类型名称
    /// </summary>
    public string Label { get; set; } = string.Empty;

    /// <summary>
    /// 关键字
    /// </summary>
    public string Value { get; set; } = string.Empty;
}
