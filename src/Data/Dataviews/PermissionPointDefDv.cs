using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 权限点定义管理
/// </summary>
[Dataview(Title = "权限点定义管理")]
public class PermissionPointDefDv : Permission
{

}
