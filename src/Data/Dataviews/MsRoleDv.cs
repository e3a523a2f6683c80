using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 角色管理(MsRole)视图定义
/// </summary>
[Dataview(Title = "角色管理")]
public class MsRoleDv:MsRole
{
    /// <summary>
    /// 角色路由列表
    /// </summary>
    [Navigate(typeof(MsRoleRoute), nameof(MsRoleRoute.RoleId), nameof(MsRoleRoute.RouteId))]
    [CascadeDelete]
    public List<MsRoute> Routes { get; set; } = null!;
    /// <summary>
    /// 角色拥有的权限点位
    /// </summary>
    [Navigate(typeof(MsRolePermission), nameof(MsRolePermission.RoleId), nameof(MsRolePermission.PermissionPointDefId))]
    [CascadeDelete]
    public List<Permission> PermissionPoints { get; set; } = null!;
}
