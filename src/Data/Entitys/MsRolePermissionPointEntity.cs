/*
 * Join table that grants permission point definitions to roles, one row per role-permission pair.
 */
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_role_permission_points", IsDisabledUpdateAll = true)]
    public class MsRolePermissionPointEntity:BaseEntity
    {
        [SugarColumn(ColumnName = "role_id")]
        public long RoleId { set; get; }

        [SugarColumn(ColumnName = "permission_point_def_id")]
        public long PermissionPointDefId { set; get; }
    }
}
