/*
 * Serves member administration on top of the generic dataview API for MsMemberDv. A filtered page
 * list can leave out members who hold given roles: it asks IMsMemberService for those members and
 * adds a "notin" condition on their ids before DataService selects the page. Approving an account
 * request also goes through the service. It creates a password, saves the member's hash and roles
 * through DataService, and emails the plain password. Password resets are handed straight to the
 * service.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Dataviews;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Vos;
using BelraNo.Ms.Services;
using BelraNo.UnifyResult;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelraNo.Ms.Controllers
{
    /// <summary>
    /// TurnPageList is named in NotAllowAccessAction, and member paging is offered by
    /// MemberTurnPageList under the "list" route.
    /// </summary>
    [ApiDescriptionSettings(Order = 999)]
    [NotAllowAccessAction("TurnPageList")]
    [MsAuthorize]
    public class MsMemberController : DataviewApiController<MsMemberDv>
    {
        /// <summary>
        /// Injected once through the constructor. It supplies role lookups, password creation,
        /// password email and resets.
        /// </summary>
        private readonly IMsMemberService MemberService;

        public MsMemberController(IMsMemberService memberService) {
            MemberService = memberService;
        }

        /// <summary>
        /// Returns one page of members. TotalRecCount in the result is read back from the query
        /// context after SelectList, not counted here.
        /// </summary>
        [HttpPost("list")]
        public RESTfulResult<List<MsMemberDv>> MemberTurnPageList(MemberPageListVo queryListVo)
        {
            // TotalRecCount starts at 0 and is the value returned unless SelectList writes a total
            // into this same context object.
            var queryContext = new  BelraNo.Database.DataServiceQueryContext
            {
                Condition = queryListVo.GetQueryCondition(),
                OrderBy = queryListVo.GetOrderByCondition(),
                PageNo = queryListVo.PageNum,
                PageRecCount = queryListVo.PageRecCount,
                TotalRecCount = 0
            };
            // If ExcludeRoleIds is null, the null-conditional gives a null Count and the
            // comparison is false, so the role filter is skipped just as it is for an empty list.
            if (queryListVo.ExcludeRoleIds?.Count > 0)
            {//需要排除角色的数据
                // The condition group from the request may be null, and AddWhere needs a group to
                // add to.
                queryContext.Condition ??= new QueryConditionGroup();
                // Looks up every member who holds any of the excluded roles. Their ids become the
                // exclusion list.
                var members = MemberService.GetMemberByRoleIds(queryListVo.ExcludeRoleIds);
                var ids = members.Select(it =>it.Id).ToArray();
                // When no member holds those roles, no condition is added. This avoids a "notin"
                // with an empty value list.
                if (ids.Any()) {
                    // The ids travel as one comma-joined string. For example, members 3 and 7 give
                    // "notin" with "3,7".
                    queryContext.Condition?.AddWhere(nameof(MsMemberEntity.Id), "notin", string.Join(",", ids));  
                }
            }   
            var data = DataService.SelectList(queryContext);
            return new RESTfulResult<List<MsMemberDv>> 
            {
                Code = StatusCodes.Status200OK,
                TotalRecCount = queryContext.TotalRecCount,
                Data = data
            };
        }

        /// <summary>
        /// 审批通过账号申请
        /// </summary>
        /// <returns></returns>
        [HttpPost("active")]
        public string AccountApplyApprove(AccountActiveVo data)
        {
            // The password and its hash are created before the branch, but only the approval path
            // uses them.
            var (password, passwordHash) = MemberService.CreatePassword();

            // long.Parse and int.Parse throw on a non-numeric Id or ApproveResult before anything
            // is saved. Valid stores the approval result itself, and a null Memo is saved as "".
            var saveData = new Dictionary<string,object>
            {
                ["Id"] = long.Parse(data.Id),
                ["Valid"] = int.Parse(data.ApproveResult),
                ["Memo"] = data.Memo ?? ""
            };
            //激活成功
            if (data.ApproveResult == "1")
            {
                //获取当前账号
                var member = DataService.GetDetailMainRecId(data.Id);
                //设置角色
                saveData["Roles"] = data.Roles;
                // Only the hash is persisted. The plain password leaves this method only through
                // the email and the return value.
                saveData["Password"] = passwordHash;
                //保存结果
                DataService.SaveData(saveData);
                // The email is sent after the save, and only when the member was found and has an
                // email. The password is returned either way.
                if (!string.IsNullOrEmpty(member?.Email))
                {
                    MemberService.SendPasswordEmail(member.Email, password);
                }
                return password;
            }
            else {
                // A rejection saves only Id, Valid and Memo. No roles or password are written, and
                // an empty string is returned.
                DataService.SaveData(saveData);
                return "";
            }
        }

        [HttpPost]
        [Route("reset-password/{id}")]
        public virtual Task<string> ResetPassword(long id)
        {
            // Passes the id straight to the member service and returns its task unchanged.
            return  MemberService.ResetPassword(id);
        }
    }
}
