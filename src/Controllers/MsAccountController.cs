/*
 * Exposes account-administration endpoints over the MsAccountDv dataview. The list endpoint can
 * drop members who hold any of a set of roles. The approval endpoint saves the review result, and
 * for an approved account it also sets roles and a generated password. The password reset is
 * passed straight to the account service. The list and approval paths query and save through the
 * inherited DataService, while the injected account service supplies role lookups, passwords and
 * email.
 */
using BelraNo.Database;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Dataviews;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Vos;
using BelraNo.Ms.Services;
using BelraNo.UnifyResult;
using Microsoft.AspNetCore.Mvc;

namespace BelraNo.Ms.Controllers;

/// <summary>
/// 用户管理
/// </summary>
[ApiDescriptionSettings(Order = 999)]
[MsAuthorize]
[NotAllowAccessAction("TurnPageList")]
public class MsAccountController : DataviewApiController<MsAccountDv>
{
    private readonly IMsAccountService _accountService;

    public MsAccountController(IMsAccountService accountService)
    {
        _accountService = accountService;
    }

    /// <summary>
    /// 账号列表
    /// </summary>
    [HttpPost("list")]
    public RESTfulResult<List<MsAccountDv>> MemberTurnPageList(MemberPageListVo queryListVo)
    {
        var queryContext = new DataServiceQueryContext()
        {
            Condition = queryListVo.GetQueryCondition(),
            OrderBy = queryListVo.GetOrderByCondition(),
            PageNo = queryListVo.PageNum,
            PageRecCount = queryListVo.PageRecCount,
            TotalRecCount = 0
        };
        // A null ExcludeRoleIds makes `?.Count > 0` false, so both null and empty lists skip the
        // role exclusion.
        if (queryListVo.ExcludeRoleIds?.Count > 0)
        {
            // GetQueryCondition may yield no group; one is created so AddWhere has a target.
            queryContext.Condition ??= new QueryConditionGroup();
            // Members holding the excluded roles are turned into a comma-joined id list, e.g. ids
            // 3 and 7 give "3,7" for the notin filter on Id.
            var memberIds = _accountService.GetMemberByRoleIds(queryListVo.ExcludeRoleIds).Select(it => it.Id).ToArray();
            // If no member holds those roles, no filter is added.
            if (memberIds.Any())
            {
                queryContext.Condition?.AddWhere("Id", "notin", string.Join(",", memberIds));
            }
        }
        // TotalRecCount is read from the context after SelectList, not from its initial 0.
        var list =DataService.SelectList(queryContext);
        return new RESTfulResult<List<MsAccountDv>>()
        {
            Code=StatusCodes.Status200OK,
            TotalRecCount = queryContext.TotalRecCount,
            Data = list,
        };
    }

    /// <summary>
    /// 激活账号
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    [HttpPost("active")]
    public string AccountApplyApprove(AccountActiveVo data)
    {
        // The plain password and its MD5 form; one is generated even when the account is
        // rejected.
        var (pwd, md5pwd) = _accountService.CreatePassword();
        // long.Parse and int.Parse throw on non-numeric Id or ApproveResult before anything is
        // saved; a null Memo is stored as "".
        var row = new Dictionary<string, object>()
        {
            ["Id"] = long.Parse(data.Id),
            ["Valid"] = int.Parse(data.ApproveResult),
            ["Memo"] = data.Memo??""
        };
        // Only the exact string "1" approves; any other value saves just Id, Valid and Memo.
        if (data.ApproveResult == "1")
        {
            // The member is read before the save to get the email address.
            var member = DataService.GetDetailMainRecId(data.Id);
            row["Roles"]=data.Roles;
            row["Password"]=md5pwd;
            DataService.SaveData(row);
            if (member != null && !string.IsNullOrEmpty(member.Email))
            {
                // The email is sent after the save, so a failed save mails no password.
                _accountService.SendPasswordEmail(member.Email,pwd);
            }
            // The plain password goes back to the caller; a rejection returns an empty string.
            return pwd;
        }
        DataService.SaveData(row);
        return "";
    }

    /// <summary>
    /// 重置密码并发送密码
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [HttpPost]
    [Route("reset-password/{id}")]
    public virtual Task<string> ResetPassword(long id)
    {
        return _accountService.ResetPassword(id);
    }

}
