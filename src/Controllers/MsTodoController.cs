using Microsoft.AspNetCore.Mvc;
using BelraNo.Authorization;
using BelraNo.Dataview;
using BelraNo.Extensions;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;
using BelraNo.Ms.Data.Vos;
using BelraNo.Ms.Services;

namespace BelraNo.Ms.Controllers;

/// <summary>
/// Generic write, edit-lookup and export actions are blocked, so to-dos change only through create
/// and status endpoints.
/// </summary>
[Route("dv/todo")]
[MsAuthorize]
[NotAllowAccessAction(nameof(Add), nameof(Save), nameof(BatchSaveData),
  nameof(GetEditDataByRecId), nameof(GetDetailMainRecId), nameof(Export))]
public class MsTodoController(IAuthenticationServiceProvider authenticationServiceProvider, IMsMemberTodoService todoService) : DataviewApiController<MsMemberTodoEntity>
{
  private readonly IAuthenticationServiceProvider AuthenticationServiceProvider = authenticationServiceProvider;

  protected IMsMemberTodoService MemberTodoService { get; set; } = todoService;

  /// <summary>
  /// Both lists come from the enums, so adding an enum member shows up here without other changes.
  /// </summary>
  [HttpGet("meta")]
  public object TodoMetaData()
  {
    return new
    {
      StatusTypes = EnumExtensions.GetEnumItemList<int>(typeof(MsTodoStatusEnum)),
      PriorityTypes = EnumExtensions.GetEnumItemList<int>(typeof(MsTodoPriorityEnum))
    };
  }

  [HttpPost("create")]
  public async Task Create(MsMemberTodoEntity data)
  {
    await MemberTodoService.Create(data);
  }

  /// <summary>
  /// Only the id and new status are passed on; other fields in the request are not used.
  /// </summary>
  [HttpPost("modify/status")]
  public async Task ModifyStatus(TodoModifyStatusVo data)
  {
    await MemberTodoService.ModifyStatus(data.Id, data.Status);
  }
}
