/*
 * Stores a message and its per-member delivery rows in one transaction, then hands the message to
 * Notify, which pushes it through each requested notification type. GetSendMembers turns a
 * broadcast range into member ids that callers can pass to SendMessage as targets. The unread
 * count reads the same member-message rows, and ReadMessage updates them, setting IsRead from 0 to
 * 1.
 */
using BelraNo.DependencyInjection;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Notification;
using BelraNo.Ms.Notification.Data;
using SqlSugar;

namespace BelraNo.Ms.Message;

/// <summary>
/// GetSendMembers and SendMessage are virtual, so a subclass can change how recipients are resolved
/// or how messages are stored.
/// </summary>
public class MessageServiceImpl : IMessageService, IScoped, IPrivateDependency
{
    public ISqlSugarClient DbClient { get; set; }

    public MessageServiceImpl(ISqlSugarClient dbClient)
    {
        DbClient = dbClient;
    }

    /// <summary>
    /// 获取广播范围目标
    /// </summary>
    /// <param name="range">广播范围类型1.指定成员，2.指定角色</param>
    /// <param name="targets">广播范围目标清单</param>
    /// <returns>符合条件的接收范围</returns>
    public virtual async Task<List<long>> GetSendMembers(int range, List<long> targets)
    {
        // 根据广播范围类型判断
        return range switch
        {
            1 => targets,   // 如果是指定成员，直接返回目标成员列表
            2 =>  // 如果是指定角色，ids都为角色
                // 查询角色下所有成员
               await DbClient.Queryable<MsAccountRole>()
                           .Where(item => targets.Contains(item.RoleId))
                           .Select(item => item.AccountId)
                           .ToListAsync(),
            _ => [],// 默认返回空列表
        };
    }

    /// <summary>
    /// 获取成员未读消息数量
    /// </summary>
    /// <param name="memberId">成员编号</param>
    /// <returns>成员未读消息数量</returns>
    public Task<int> GetUnreadCountByMemberId(long memberId)
    {
        // Counts only the member's rows still at IsRead == 0. A member with no rows gets 0.
        return DbClient.Queryable<MsMemberMessageEntity>()
            .Where(item => item.MemberId == memberId && item.IsRead == 0)
            .CountAsync();
    }

    /// <summary>
    /// 发送消息方法
    /// </summary>
    /// <param name="type">消息类型</param>
    /// <param name="notifications">通知类型</param>
    /// <param name="title">消息标题</param>
    /// <param name="targets">接收目标</param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public virtual async Task SendMessage(string type, string[] notifications, string title, string content, List<long> targets, long? senderId = null, long? recId = null)
    {
        // The notification keys are stored comma-joined; for example, ["a","b"] becomes "a,b". The
        // same array is later used for the push.
        var message = new MsMessageEntity()
        {
            Type = type,
            Title = title,
            Content = content,
            SenderId = senderId,
            RecId = recId,
            NotificationType = string.Join(",", notifications)
        };
        // Each entry in targets gets its own mapping row, so duplicates produce duplicate rows.
        // Duplicates can arise, for example, from an account that belongs to two selected roles.
        try
        {
            // The message insert and the mapping insert share this transaction, so a failure in
            // either leaves neither stored. The message insert's return value becomes message.Id,
            // which every mapping row and the later push reference.
            await DbClient.Ado.BeginTranAsync(); // 开启事务

            // 添加消息记录
            message.Id = await DbClient.Insertable(message).AutoExecuteReturnRecIdAsync();

            // 消息 => 成员 映射
            await DbClient.Insertable(targets.Select(memberId => new MsMemberMessageEntity
            {
                MemberId = memberId,
                MessageId = message.Id,
                IsRead = 0
            }).ToList()).AutoExecuteReturnRecIdAsync();

            // The commit happens before the push. Notifications therefore go out only after the
            // rows are saved, and a push failure does not undo them but propagates to the caller.
            await DbClient.Ado.CommitTranAsync(); // 提交事务
        }
        catch (Exception)
        {
            await DbClient.Ado.RollbackTranAsync(); // 回滚事务
            // Rethrowing keeps the original exception, and Notify is never called for a
            // rolled-back message.
            throw;
        }

        // 发送通知
        await Notify.PushMessage(notifications, targets, message);
    }


    /// <summary>
    /// 已读消息，返回消息内容
    /// </summary>
    /// <param name="memberId">成员编号</param>
    /// <param name="messageId">消息编号</param>
    public async Task<MsMessageEntity> ReadMessage(long memberId, long messageId)
    {
        // 标记已读
        await DbClient
            .Updateable<MsMemberMessageEntity>()
            .SetColumns(item => item.IsRead == 1)
            .Where(item => item.MemberId == memberId && item.MessageId == messageId)
            .ExecuteCommandAsync();

        // 返回内容
        return await DbClient.Queryable<MsMessageEntity>().Where(item => item.Id == messageId).FirstAsync();
    }
}
