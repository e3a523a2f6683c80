using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Message;

/// <summary>
/// 成员 消息收件人接收实现类
/// </summary>
[MessageReceiver(Desc = "指定成员", Key = "MEMBER")]
public class MemberMessageReceiver : IMessageReceiver
{
    /// <summary>
    /// A null recIds lists all members (accounts). An empty list matches none. The label is the
    /// account name.
    /// </summary>
    public async Task<List<MessageReceiverItem>> GetMessageReceiverDataList(ISqlSugarClient dbClient, List<long>? recIds = null)
    {
        return await dbClient.Queryable<MsAccount>()
        .WhereIF(recIds != null, it => recIds!.Contains(it.Id))
    .Select(it => new MessageReceiverItem
    {
        Label = it.Account,
        Value = it.Id
    })
.ToListAsync();
    }
}
