using System.ComponentModel.DataAnnotations;
using BelraNo.Ms.Data.Enums;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 账户角色
/// </summary>
[SugarTable("mk_ms_account_roles", IsDisabledUpdateAll = true)]
public class MsAccountRole : BaseEntity
{
    /// <summary>
    /// 账号Id
    /// </summary>
    [SugarColumn(ColumnName = "account_id")]
    public long AccountId { get; set; }

    /// <summary>
    /// 角色Id
    /// </summary>
    [SugarColumn(ColumnName = "role_id")]
    public long RoleId { get; set; }
}
