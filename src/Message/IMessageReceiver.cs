/*
 * Declares the receiver contract, plus the label/value pair used to list receiver types.
 */
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Message;

/// <summary>
/// 消息接收器
/// </summary>
public interface IMessageReceiver
{
    public Task<List<MessageReceiverItem>>? GetMessageReceiverDataList(ISqlSugarClient dbClient, List<long>? recIds = null)
    {
        // The default body returns a completed task holding null, so callers must handle a null
        // list.
        return Task.FromResult<List<MessageReceiverItem>>(null!);
    }
}

/// <summary>
/// 消息接收器类型
/// </summary>
public class MessageReceiverTypeItem
{
    public required string Label { get; set; }
    public required string Value { get; set; }
}
