using System.ComponentModel.DataAnnotations;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 菜单管理
/// </summary>
[Dataview(Title = "菜单管理", Alias = "ms")]
[LeftJoin<MsRoute>(Alias = "r", Expr = "r.Id==ms.RouteId")]
public class MsMenuDv : MsMenu
{
    /// <summary>
    /// 所属权限点定义
    /// </summary>
    [DataviewFormItem(Order = 8)]
    [Display(Name = "所属权限点定义")]
    [Navigate(NavigateType.OneToMany, nameof(Permission.MenuId))]
    [CascadeSave, CascadeDelete]
    public List<Permission> PermissionPoints { get; set; } = null!;
    /// <summary>
    /// 所属路由定义
    /// </summary>
    [DataviewFormItem(Order = 9)]
    [Display(Name = "所属路由定义")]
    [Navigate(NavigateType.OneToMany, nameof(MsRoute.MenuId))]
    [CascadeSave, CascadeDelete]
    public List<MsRoute> Routes { get; set; } = null!;
    /// <summary>
    /// 路由名称
    /// </summary>
    [JoinColumn(Name = "Name", Alias = "r")]
    public string RouteName { get; set; } = string.Empty;
    /// <summary>
    /// 路由标题
    /// </summary>
    [JoinColumn(Name = "Title", Alias = "r")]
    public string RouteTitle { get; set; } = string.Empty;
}
