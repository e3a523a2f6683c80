namespace BelraNo.Ms.Notification.Data;

/// <summary>
/// 通知元数据
/// </summary>
public class NotificationMetaData
{
    /// <summary>
    /// 类型名称
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string? Intro { get; set; }
}
