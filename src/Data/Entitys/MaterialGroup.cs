/*
 * Maps a material group to mk_ms_material_groups, with a description and a nullable ParentGroupId
 * that lets one group sit under another.
 */
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

[SugarTable("mk_ms_material_groups", IsDisabledUpdateAll = true)]
public class MaterialGroup : BaseEntity
{
    /// <summary>
    /// 上级分组
    /// </summary>
    [SugarColumn(ColumnName = "parent_group_id")]
    public long? ParentGroupId { get; set; }

    [SugarColumn(ColumnName = "desc", Length = 50)]
    public string Desc { get; set; } = string.Empty;
}
