using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 素材管理
/// </summary>
[Dataview(Title = "素材管理")]
public class MkMaterialDv : Material
{


    

}
