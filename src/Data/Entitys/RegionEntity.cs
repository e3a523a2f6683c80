using BelraNo.Dataview;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;
/// <summary>
/// 省市区域数据
/// </summary>
[SugarTable("mk_ms_regions", IsDisabledUpdateAll=true)]
public class RegionEntity:BaseEntity
{
    /// <summary>
    /// 地区编码
    /// </summary>
    [SugarColumn(ColumnName="code", Length=20)]
    public string Code { get; set; } = string.Empty;

    /// <summary>
    /// 地区父编码
    /// </summary>
    [SugarColumn(ColumnName="parent_code", Length=20)]
    public string ParentCode { get; set; } = string.Empty;

    /// <summary>
    /// 等级。可选值:0,1,2(省市区县,省份，城市，区县)
    /// </summary>
    [SugarColumn(ColumnName="level",Length = 3,ColumnDataType="tinyint",DefaultValue="1")]
    public int Level { get; set; } = 1;

    /// <summary>
    /// 地区名称
    /// </summary>
    [SugarColumn(ColumnName="desc", Length=100)]
    public string Desc { get; set; } = string.Empty;

    /// <summary>
    /// 省
    /// </summary>
    [SugarColumn(ColumnName="province_desc", Length=100)]
    public string ProvinceDesc { get; set; } = string.Empty;

    /// <summary>
    /// 市
    /// </summary>
    [SugarColumn(ColumnName="city_desc", Length=100)]
    public string CityDesc { get; set; } = string.Empty;

    /// <summary>
    /// 区
    /// </summary>
    [SugarColumn(ColumnName="district_desc", Length=100)]
    public string DistrictDesc { get; set; } = string.Empty;

    /// <summary>
    /// 镇
    /// </summary>
    [SugarColumn(ColumnName="town_desc", Length=100)]
    public string TownDesc { get; set; } = string.Empty;

    /// <summary>
    /// 拼音
    /// </summary>
    [SugarColumn(ColumnName="pinyin", Length=300)]
    public string Pinyin { get; set; } = string.Empty;

    /// <summary>
    /// 简拼
    /// </summary>
    [SugarColumn(ColumnName="jianpin", Length=50)]
    public string Jianpin { get; set; } = string.Empty;

    /// <summary>
    /// 首字母
    /// </summary>
    [SugarColumn(ColumnName="firstchar", Length=2)]
    public string Firstchar { get; set; } = string.Empty;

    /// <summary>
    /// 电话区号
    /// </summary>
    [SugarColumn(ColumnName="tel_area_code", Length=5)]
    public string TelAreaCode { get; set; } = string.Empty;

    /// <summary>
    /// 邮政编码
    /// </summary>
    [SugarColumn(ColumnName="postal_code",Length=20)]
    public string PostalCode { get; set; } = string.Empty;

    /// <summary>
    /// 经度
    /// </summary>
    [SugarColumn(ColumnName="lng", Length=30)]
    public string Lng { get; set; } = string.Empty;

    /// <summary>
    /// 纬度
    /// </summary>
    [SugarColumn(ColumnName="lat", Length=30)]
    public string Lat { get; set; } = string.Empty;
}
