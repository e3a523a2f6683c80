/*
 * Each row of mk_ms_role_permissions links one role id to one permission id.
 */
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

[SugarTable("mk_ms_role_permissions", IsDisabledUpdateAll = true)]
public class MsRolePermission : BaseEntity
{
    [SugarColumn(ColumnName = "role_id")]
    public long RoleId { get; set; }

    /// <summary>
    /// This property is stored in the permission_id column.
    /// </summary>
    [SugarColumn(ColumnName = "permission_id")]
    public long PermissionPointDefId { get; set; }
}
