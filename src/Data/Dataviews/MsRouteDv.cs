using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 路由管理
/// </summary>
[Dataview(Title="路由管理")]
public class MsRouteDv : MsRoute
{

}
