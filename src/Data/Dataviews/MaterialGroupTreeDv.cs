/*
 * Presents material groups as tree nodes linked through ParentGroupId, each with a fixed folder
 * icon, its Id as value, Desc as label and its Children list.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Supports;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 素材组树结构
/// </summary>
[DataviewTree(Title = "素材组", ParentIdFieldName = "ParentGroupId")]
public class MaterialGroupTreeDv : MaterialGroup, IDataviewTree<MaterialGroupTreeDv>
{
    /// <summary>
    /// 子级数据
    /// </summary>
    [SugarColumn(IsIgnore = true)]

    public List<MaterialGroupTreeDv> Children { get; set; } = null!;



    public string GetIcon()
    {
        return "mdi-folder-multiple-image";
    }

    public long GetValue()
    {
        return this.Id;
    }

    public string GetLabel()
    {
        // The null-forgiving operator only silences the warning; a null Desc is still returned.
        return this.Desc!;
    }

    public List<MaterialGroupTreeDv> GetChildren()
    {
        return Children;
    }

}
