using BelraNo.Ms.Data.Enums;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 访问IP封禁
/// </summary>
[SugarTable("mk_sys_deny_access_ip_lists", IsDisabledUpdateAll = true)]
[SugarIndex("unique_{table}_IpAddress", nameof(IpAddress), OrderByType.Asc, true)]
public class DenyAccessIpListEntity : BaseEntity
{
    /// <summary>
    /// 类型
    /// </summary>
    [SugarColumn(ColumnName = "type", ColumnDataType = "tinyint", Length = 3, DefaultValue = "1")]
    [Required(ErrorMessage = "访问类型不能为空")]
    public MsSecurityTypeEnum Type { get; set; } = MsSecurityTypeEnum.ACCESS;

    /// <summary>
    /// IPv4
    /// </summary>
    [SugarColumn(ColumnName = "ip_address", Length = 50)]
    public string IpAddress { get; set; } = string.Empty;
}
