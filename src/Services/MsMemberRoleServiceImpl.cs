/*
 * Pages through members who have no link to a given role. A transaction wraps two reads: first it
 * loads the member IDs linked to the role, then it pages the members outside that ID set. Any
 * exception rolls the transaction back and is rethrown.
 */
using Mapster;
using BelraNo.DependencyInjection;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Vos;
using SqlSugar;
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Ms.Services;

/// <summary>
/// 会员角色关系表服务实现
/// </summary>
public class MsMemberRoleServiceImpl : IMsMemberRoleService, IScoped, IPrivateDependency
{

    private readonly ISqlSugarClient SqlSugarClient;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="sqlSugarClient">SqlSugar客户端</param>
    public MsMemberRoleServiceImpl(ISqlSugarClient sqlSugarClient)
    {
        SqlSugarClient = sqlSugarClient;
    }

    public (List<MsMemberEntity>, int) NonRoleMemberPageList(NonRoleMemberPageListVo nonRoleMemberPageListVo)
    {

        try
        {
            SqlSugarClient.Ado.BeginTran();
            // The role ID is parsed inside the try, so an empty or non-numeric value throws after
            // the transaction has begun and is rolled back.
            long roleId = long.Parse(nonRoleMemberPageListVo.RoleId);
            var memberRoleQuery = SqlSugarClient.Queryable<MsMemberRoleEntity>().
                Where(item => item.RoleId == roleId)
                ;
            var memberRoleList = memberRoleQuery.ToList();
            /* 会员ID */
            var memberIds = memberRoleList
                .Select(memberRole => memberRole.MemberId)
                .ToList();
            var total = 0;
            // ToPageList sets total by reference to the count of all matching members, not just
            // the rows on this page.
            var data = SqlSugarClient.Queryable<MsMemberEntity>().
                Where(member => !memberIds.Contains(member.Id))
                .ToPageList(nonRoleMemberPageListVo.PageNum, nonRoleMemberPageListVo.PageRecCount, ref total);

            SqlSugarClient.Ado.CommitTran();
            return (data, total);

        }
        catch (Exception)
        {
            SqlSugarClient.Ado.RollbackTran();
            throw;
        }
    }
}
