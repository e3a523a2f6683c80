/*
 * Each row of mk_ms_role_routes pairs one role id with one route id, and no unique index is
 * declared on the pair.
 */
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 角色路由
/// </summary>

[SugarTable("mk_ms_role_routes", IsDisabledUpdateAll = true)]
public class MsRoleRoute : BaseEntity
{
    [SugarColumn(ColumnName = "role_id")]
    public long RoleId { get; set; }

    [SugarColumn(ColumnName = "route_id")]
    public long RouteId { get; set; }
}
