using BelraNo.Dataview;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 管理路由配置
/// </summary>
[SugarTable("mk_ms_routes", IsDisabledUpdateAll = true)]
[SugarIndex("unique_{table}_Name", nameof(Name), OrderByType.Asc, true)]
[SugarIndex("unique_{table}_Title", nameof(Title), OrderByType.Asc, true)]
public class MsRoute:BaseEntity
{
    /// <summary>
    /// 关联的菜单ID
    /// </summary>
    [SugarColumn(ColumnName="menu_id")]
    public long? MenuId { get; set; }
    /// <summary>
    /// 图标名称
    /// </summary>
    [SugarColumn(ColumnName="icon",Length=50)]
    [System.ComponentModel.DataAnnotations.Display(Name = "图标")]
    [DataviewColumn]
    [DataviewFormItem]
    public string? Icon { get; set; }

    /// <summary>
    /// 路由名称
    /// </summary>
    [SugarColumn(ColumnName="name",Length=100)]
    [System.ComponentModel.DataAnnotations.Display(Name = "路由名称")]
    [DataviewColumn]
    [DataviewFormItem]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// 路由标题
    /// </summary>
    [SugarColumn(ColumnName="title",Length=100)]
    [System.ComponentModel.DataAnnotations.Display(Name = "路由标题")]
    [DataviewColumn]
    [DataviewFormItem]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// 路由
    /// </summary>
    [SugarColumn(ColumnName="route",Length=255)]
    [System.ComponentModel.DataAnnotations.Display(Name = "路由定义")]
    [DataviewColumn]
    [DataviewFormItem]
    public string Route { get; set; } = string.Empty;
}
