/*
 * Presents menus, with the route fields and navigations inherited from MsMenuDv, as tree nodes
 * whose icon, value, label and children come from Icon, Id, Title and Children.
 */
using System.ComponentModel.DataAnnotations;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 菜单管理
/// </summary>
[DataviewTree(Title = "菜单管理", CreateApiController = false)]
public class MsMenuTreeDv : MsMenuDv, IDataviewTree<MsMenuTreeDv>
{
    /// <summary>
    /// 子级数据
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public List<MsMenuTreeDv> Children { get; set; } = null!;

    public string GetIcon() => Icon;

    public long GetValue() => Id;

    public string GetLabel() => Title;

    public List<MsMenuTreeDv> GetChildren() => Children;
}
