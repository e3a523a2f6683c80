using BelraNo.Ms.Data.Enums;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 访问ip白名单
/// </summary>
[SugarTable("mk_ms_access_ip_whitelists", IsDisabledUpdateAll = true)]
[SugarIndex("unique_{table}_IpAddress", nameof(IpAddress), OrderByType.Asc, true)]
public class AccessIpWhitelist : BaseEntity
{
    /// <summary>
    /// 客户端ip
    /// </summary>
    [SugarColumn(ColumnName = "ip_address", Length = 50)]
    public string? IpAddress { get; set; }

    /// <summary>
    /// 类型 0系统,1访问
    /// </summary>
    [SugarColumn(ColumnName = "type", ColumnDataType = MsStaticKeys.ColumnDataTypeTinyintEnum3, Length = MsStaticKeys.ColumnLengthTinyintEnum3, DefaultValue = "1")]
    [Required(ErrorMessage = "访问类型不能为空")]
    public MsSecurityTypeEnum Type { get; set; } = MsSecurityTypeEnum.ACCESS;
}
