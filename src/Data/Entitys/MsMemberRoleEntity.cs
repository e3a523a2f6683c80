/*
 * Join table that links members to roles, one row per member-role pair.
 */
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_member_roles", IsDisabledUpdateAll = true)]
    public class MsMemberRoleEntity: BaseEntity
    {
        [SugarColumn(ColumnName = "member_id")]
        public long MemberId { get; set; }

        [SugarColumn(ColumnName = "role_id")]
        public long RoleId { get; set; }
    }
}
