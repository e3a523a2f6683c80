using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 成员管理
/// </summary>
[Dataview(Title = "成员管理", Alias = "m")]
[NotAllowAccessAction("Query")]
[QueryIgnores(new string[] { "Password"})]
[DataviewColumn(Name = "Account", Title = "账号信息")]
[DataviewColumn(Name = "Roles", Title = "角色")]
[DataviewColumn(Name = "IsLock", Title = "状态")]
[DataviewColumn(Name = "Memo", Title = "备注")]
public class MsAccountDv : MsAccount
{
    /// <summary>
    /// 角色
    /// </summary>
    [Navigate(typeof(MsAccountRole), nameof(MsAccountRole.AccountId), nameof(MsAccountRole.RoleId))]
    [CascadeSave, CascadeDelete]
    public List<MsRole> Roles { get; set; } = null!;
}
