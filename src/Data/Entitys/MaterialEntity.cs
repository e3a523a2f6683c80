using BelraNo.Ms.Data.Enums;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// SM素材
/// </summary>
[SugarTable("mk_sys_materials", IsDisabledUpdateAll = true)]
public class MaterialEntity : BaseEntity
{
    /// <summary>
    /// 所属素材分组
    /// </summary>
    [SugarColumn(ColumnName = "material_group_id")]
    public long? MaterialGroupId { get; set; }

    /// <summary>
    /// 类型
    /// </summary>
    [SugarColumn(ColumnName = "type", ColumnDataType = "tinyint", Length = 3, DefaultValue = "1")]
    public MaterialTypeEnum Type { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    [SugarColumn(ColumnName = "desc", Length = 50)]
    public string Desc { get; set; } = string.Empty;

    /// <summary>
    /// 资源路径
    /// </summary>
    [SugarColumn(ColumnName = "path", Length = 255)]
    public string Path { get; set; } = string.Empty;
}
