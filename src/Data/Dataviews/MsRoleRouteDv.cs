using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 角色路由管理(MsRoleRoute)视图定义
/// </summary>
[Dataview(Title = "角色路由管理")]
public class MsRoleRouteDv:MsRoleRoute
{

}
