/*
 * Request body for sending a message: title, content, a broadcast range type with its target ids,
 * and optional notification type keys. The range type and targets match the inputs of
 * GetSendMembers, which expands role ids into account ids.
 */
using System.ComponentModel.DataAnnotations;


namespace BelraNo.Ms.Message.Data;

public class SendMessageVo
{
    /// <summary>
    /// 标题
    /// </summary>
    [Required(ErrorMessage = "消息标题不能为空")]
    public required string Title { get; set; }

    /// <summary>
    /// 消息内容
    /// </summary>
    [Required(ErrorMessage = "消息内容不能为空")]
    public required string Content { get; set; }

    /// <summary>
    /// 消息广播范围类型：1.指定接收人员，2.指定角色接收
    /// </summary>
    [Required(ErrorMessage = "请指定消息广播范围类型")]
    public required int BroadcastRangeType { get; set; } = 1;

    /// <summary>
    /// 消息广播范围目标：1.接收人员ID，2.角色ID
    /// </summary>
    [Required(ErrorMessage = "请指定消息广播范围目标清单")]
    public required List<long> BroadcastRangeTargets { get; set; }

    /// <summary>
    /// 通知类型
    /// </summary>
    public List<string>? NotificationTypes { get; set; }
}
