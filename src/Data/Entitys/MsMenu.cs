/*
 * Maps a menu entry to mk_ms_menus, holding its parent id, bound route id, link, title, type,
 * icon, link type and sort number. Display, Required and DataviewFormItem shape form input and
 * validation, and the Required messages fill {0} with the Display name. UrlType is marked to be
 * ignored on insert, so a new row gets the database default of "1" instead of the C# initial
 * value, and only updates write it.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Enums;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// The unique index covers Id and Title together, so the database rejects a second row repeating
/// the same pair.
/// </summary>
[SugarTable("mk_ms_menus", IsDisabledUpdateAll = true)]
[SugarIndex("unique_{table}_Id_Title", nameof(Id), OrderByType.Asc, nameof(Title), OrderByType.Asc, unique: true)]
public class MsMenu : BaseEntity
{
    /// <summary>
    /// 父级Id
    /// </summary>
    [Display(Name = "父菜单")]
    [SugarColumn(ColumnName = "pid")]
    public long? Pid { get; set; }
    /// <summary>
    /// 路由id
    /// </summary>
    [Display(Name = "绑定路由")]
    [SugarColumn(ColumnName = "route_id")]
    public long? RouteId { get; set; }
    /// <summary>
    /// 链接地址
    /// </summary>
    [DataviewFormItem]
    [SugarColumn(ColumnName = "url", Length = 255)]
    public string? Url { get; set; }
    /// <summary>
    /// 菜单标题
    /// </summary>
    [Display(Name = "菜单标题")]
    [Required(ErrorMessage = "{0}不能为空")]
    [DataviewFormItem]
    [SugarColumn(ColumnName = "title", Length = 100)]
    public string Title { get; set; } = string.Empty;
    /// <summary>
    /// 菜单类型
    /// </summary>
    [Display(Name = "菜单类型")]
    [Required(ErrorMessage = "{0}必填")]
    [DataviewFormItem]
    [SugarColumn(ColumnName = "type", ColumnDataType = MsStaticKeys.ColumnDataTypeTinyintEnum3, Length = MsStaticKeys.ColumnLengthTinyintEnum3, DefaultValue = "2")]
    public MsMenuTypeEnum Type { get; set; } = MsMenuTypeEnum.ITEM;

    /// <summary>
    /// 菜单图标
    /// </summary>
    [Display(Name = "菜单图标")]
    [Required(ErrorMessage = "{0}必填")]
    [DataviewFormItem]
    [SugarColumn(ColumnName = "icon", Length = 50)]
    public string Icon { get; set; } = "mdi-menu";
    /// <summary>
    /// 链接类型
    /// </summary>
    [Display(Name = "链接类型")]
    [Required(ErrorMessage = "{0}必填")]
    [DataviewFormItem]
    [SugarColumn(ColumnName = "url_type", Length = MsStaticKeys.ColumnLengthTinyintEnum3, ColumnDataType = MsStaticKeys.ColumnDataTypeTinyintEnum3, DefaultValue = "1", IsOnlyIgnoreInsert = true)]
    public MsMenuUrlTypeEnum UrlType { get; set; } = MsMenuUrlTypeEnum.INNER;

    /// <summary>
    /// 菜单排序
    /// </summary>
    [Display(Name = "菜单排序序号")]
    [Required(ErrorMessage = "{0}必填")]
    [DataviewFormItem]
    [SugarColumn(ColumnName = "sort", DefaultValue = "0")]
    public long Sort { get; set; } = 0;
}
