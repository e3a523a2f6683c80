using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Message;
/// <summary>
/// 消息接收器项目
/// </summary>
public class MessageReceiverItem
{
    /// <summary>
    /// 接收器值
    /// </summary>
    public long Value { get; set; }

    /// <summary>
    /// 接收器标签
    /// </summary>
    public string Label { get; set; } = string.Empty;
}
