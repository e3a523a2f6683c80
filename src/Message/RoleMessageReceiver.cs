/*
 * Lists roles as message receivers under the key "ROLE". Each role's description is the label and
 * its id is the value.
 */
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Message;

/// <summary>
/// 角色 消息收件人接收实现类
/// </summary>
[MessageReceiver(Desc = "指定角色", Key = "ROLE")]
public class RoleMessageReceiver : IMessageReceiver
{
    /// <summary>
    /// A null recIds returns every role. An empty list matches none, because the Contains filter
    /// still applies.
    /// </summary>
    public async Task<List<MessageReceiverItem>> GetMessageReceiverDataList(ISqlSugarClient dbClient, List<long>? recIds = null)
    {
        return await dbClient.Queryable<MsRole>()
            .WhereIF(recIds != null, it => recIds!.Contains(it.Id))
            .Select(it => new MessageReceiverItem
            {
                Label = it.Desc,
                Value = it.Id
            })
            .ToListAsync();
    }
}
