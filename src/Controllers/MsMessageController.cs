/*
 * Serves message endpoints under dv/message for authorized callers on top of the dataview
 * controller over MsMemberMessageDv, with its add, save, batch-save, edit-data, detail and export
 * actions blocked. Sending first resolves the broadcast range to member ids through the message
 * service, then sends to those ids with the caller's id as sender. Reading a message and the
 * unread count both depend on the caller's id, and return null or zero when there is none.
 */
using Microsoft.AspNetCore.Mvc;
using BelraNo.Authorization;
using BelraNo.Dataview;
using BelraNo.Ms.Data;
using BelraNo.Ms.Data.Dataviews;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Message;
using BelraNo.Ms.Message.Data;
using SqlSugar;

namespace BelraNo.Ms.Controllers;

[ApiDescriptionSettings(Order = 1000)]
[Route("dv/message")]
[MsAuthorize]
[NotAllowAccessAction(nameof(Add), nameof(Save), nameof(BatchSaveData),
  nameof(GetEditDataByRecId), nameof(GetDetailMainRecId), nameof(Export))]
public class MsMessageController(IAuthenticationServiceProvider authenticationServiceProvider, IMessageService messageService) : DataviewApiController<MsMemberMessageDv>
{
  private readonly IAuthenticationServiceProvider AuthenticationServiceProvider = authenticationServiceProvider;

  protected IMessageService MessageService { get; set; } = messageService;

  #region 消息发送
  [Route("receiver/types")]
  [HttpGet]
  public virtual List<MessageReceiverTypeItem> MessageReceiverTypes()
  {
    return MsAppModuleStartup.MessageReceiverTypes;
  }

  [HttpPost("receiver/data")]
  public virtual async Task<List<MessageReceiverItem>?> ProcessorDataList(ReceiverDataVo data)
  {
    // An unknown type finds no receiver, so the endpoint answers null instead of failing.
    var receiver = MsAppModuleStartup.MessageReceiverMap.GetValueOrDefault(data.Type);
    if (receiver is not null)
    {
      // A SqlSugar client is resolved from the app container on each call and handed to the
      // receiver with the requested record ids.
      return await receiver.GetMessageReceiverDataList(MkApp.GetRequiredService<ISqlSugarClient>(), data.RecIds);
    }
    return null;
  }

  [HttpGet("types")]
  public object Types()
  {
    var types = MkApp.GetOptions<MsSettingsOptions>().MessageTypes;
    // Each key of the configured MessageTypes dictionary becomes one Name and Description pair.
    return types.Keys.Select(key => new
    {
      Name = key,
      Description = types[key]
    });
  }

  [HttpPost("send")]
  public async Task Send(SendMessageVo data)
  {
    var targets = await MessageService.GetSendMembers(data.BroadcastRangeType, data.BroadcastRangeTargets);
    var senderId = await AuthenticationServiceProvider.GetAuthUserIdAsync();
    // The type is fixed as "Message", and a null NotificationTypes list is sent as an empty array.
    await MessageService.SendMessage("Message", data.NotificationTypes?.ToArray() ?? [], data.Title, data.Content, targets, senderId);
  }
  #endregion

  #region 消息读取
  [HttpGet("read/{messageId:long}")]
  public async Task<MsMessageEntity?> Read(long messageId)
  {
    var authUserId = await AuthenticationServiceProvider.GetAuthUserIdAsync();
    return authUserId is not null ? await MessageService.ReadMessage(authUserId.Value, messageId) : null;
  }
  #endregion

  #region 消息未读数
  [HttpGet("unread/count")]
  public async Task<int> UnreadCount()
  {
    var authUserId = await AuthenticationServiceProvider.GetAuthUserIdAsync();
    return authUserId is not null ? await MessageService.GetUnreadCountByMemberId(authUserId.Value) : 0;
  }
  #endregion

}
