/*
 * Join table that grants routes to roles, one row per role-route pair.
 */
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_role_routes",IsDisabledUpdateAll = true)]
    public class MsRoleRouteEntity : BaseEntity
    {
        [SugarColumn(ColumnName = "role_id")]
        public long RoleId { set; get; }

        [SugarColumn(ColumnName = "route_id")]
        public long RouteId { set; get; }
    }
}
