/*
 * Maps a role to mk_ms_roles with a name, a description and a system flag.
 */
using BelraNo.Dataview;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// Name is uniquely indexed, so inserting a role whose name already exists fails in the database.
/// </summary>
[SugarTable("mk_ms_roles", IsDisabledUpdateAll = true)]
[SugarIndex("unique_{table}_Name", nameof(Name), OrderByType.Asc, unique: true)]
public class MsRole : BaseEntity
{
    [SugarColumn(ColumnName = "name", Length = 100)]
    public string Name { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "desc", Length = 100)]
    public string Desc { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "is_system", Length = 100)]
    public YesOrNoEnum IsSystem { get; set; } = YesOrNoEnum.NO;
}
