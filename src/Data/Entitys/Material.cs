/*
 * Maps one material record to mk_ms_materials. Each record holds an optional group id, a type
 * enum, a short description of up to 50 characters and a stored path of up to 255.
 */
using BelraNo.Ms.Data.Enums;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 素材库
/// </summary>

[SugarTable("mk_ms_materials", IsDisabledUpdateAll = true)]
public class Material : BaseEntity
{
    /// <summary>
    /// Nullable, so a material can be saved without any group.
    /// </summary>
    [SugarColumn(ColumnName = "material_group_id")]
    public long? MaterialGroupId { get; set; }

    [SugarColumn(ColumnName = "type", ColumnDataType = MsStaticKeys.ColumnDataTypeTinyintEnum3, Length = MsStaticKeys.ColumnLengthTinyintEnum3, DefaultValue = "1")]
    public MaterialTypeEnum Type { get; set; }

    [SugarColumn(ColumnName = "desc", Length = 50)]
    public string Desc { get; set; } = string.Empty;

    [SugarColumn(ColumnName = "path", Length = 255)]
    public string Path { get; set; } = string.Empty;
}
