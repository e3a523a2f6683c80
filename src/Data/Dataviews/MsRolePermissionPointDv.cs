using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 角色权限点管理(MsRolePermissionPoint)视图定义
/// </summary>
[Dataview(Title = "角色权限点管理")]
public class MsRolePermissionPointDv:MsRolePermission
{

}
