/*
 * Maps roles. The unique index on Name stops two roles from sharing a name.
 */
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_roles",IsDisabledUpdateAll = true)]
    [SugarIndex($"unique_{{table}}_Name", nameof(Name), OrderByType.Asc, true)]
    public class MsRoleEntity : BaseEntity
    {
        [SugarColumn(ColumnName = "name", Length = 100)]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Both text fields default to empty strings, not null.
        /// </summary>
        [SugarColumn(ColumnName = "desc", Length = 100)]
        public string Desc { get; set; } = string.Empty;
    }
}
