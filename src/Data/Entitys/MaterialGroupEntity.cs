using BelraNo.Ms.Data.Enums;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// SM素材分组
/// </summary>
[SugarTable("mk_sys_material_groups", IsDisabledUpdateAll = true)]
public class MaterialGroupEntity : BaseEntity
{
    /// <summary>
    /// 父级素材分组
    /// </summary>
    [SugarColumn(ColumnName = "parent_group_id")]
    public long? ParentGroupId { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    [SugarColumn(ColumnName = "desc", Length = 50)]
    public string Desc { get; set; } = string.Empty;
}
