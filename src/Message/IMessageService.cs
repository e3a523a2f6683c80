/*
 * Declares the message operations the message controller calls: counting a member's unread
 * messages, resolving a broadcast range to member ids, sending a message to those ids, and reading
 * one message for a member.
 */
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Notification;
using BelraNo.Ms.Notification.Hubs;
using SqlSugar;

namespace BelraNo.Ms.Message;

public interface IMessageService
{
  Task<int> GetUnreadCountByMemberId(long memberId);

  Task<List<long>> GetSendMembers(int range, List<long> targets);

  Task SendMessage(string type, string[] notifications, string title, string content, List<long> targets, long? senderId = null, long? recId = null);

  Task<MsMessageEntity?> ReadMessage(long memberId, long messageId);
}
