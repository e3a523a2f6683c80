using System.ComponentModel.DataAnnotations;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 地区数据
/// </summary>
[Dataview(Title = "区域数据", Alias = "ms")]
public class MsRegionDv : RegionEntity
{

}
