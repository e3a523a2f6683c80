namespace BelraNo.Ms.Notification.Data;

/// <summary>
/// Payload of the hub's Message call. Intro carries the message title, not its content.
/// </summary>
public class NotificationMsgData
{
    /// <summary>
    /// 类型
    /// </summary>
    public string Type { get; set; } = "Message";
    /// <summary>
    /// 发送者信息
    /// </summary>
    public virtual NotificationSender? Sender { get; set; }
    /// <summary>
    /// 消息Id
    /// </summary>
    public virtual long MessageId { get; set; }
    /// <summary>
    /// 消息接收人id
    /// </summary>
    public virtual long? RecId { get; set; }
    /// <summary>
    /// 内容简介
    /// </summary>
    public virtual required string Intro { get; set; }
}
