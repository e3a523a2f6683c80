using BelraNo.Dataview;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 权限点定义管理
/// </summary>
[SugarTable("mk_ms_permissions", IsDisabledUpdateAll=true)]
public class Permission:BaseEntity
{
    /// <summary>
    /// 关联的菜单ID
    /// </summary>
    [SugarColumn(ColumnName="menu_id")]
    public long MenuId { get; set; }
    /// <summary>
    /// 权限点位标识
    /// </summary>
    [SugarColumn(ColumnName="key")]
    [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "权限点位标识不能为空")]
    [System.ComponentModel.DataAnnotations.Display(Name = "权限点位标识")]
    [DataviewColumn]
    [DataviewFormItem]
    public string Key { get; set; } = string.Empty;

    /// <summary>
    /// 权限点位名称
    /// </summary>
    [SugarColumn(ColumnName="name")]
    [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "权限点位名称不能为空")]
    [System.ComponentModel.DataAnnotations.Display(Name = "权限点位名称")]
    [DataviewColumn]
    [DataviewFormItem]
    public string Name { get; set; }  = string.Empty;
}
