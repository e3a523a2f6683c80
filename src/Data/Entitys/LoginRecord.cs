using BelraNo.Ms.Data.Enums;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 登录纪录
/// </summary>

[SugarTable("mk_ms_login_records", IsDisabledUpdateAll = true)]
public class LoginRecord : BaseEntity
{
    /// <summary>
    /// 帐号
    /// </summary>
    [SugarColumn(ColumnName = "account", Length = 100)]
    public string? Account { get; set; }

    /// <summary>
    /// 客户端编号
    /// </summary>
    [SugarColumn(ColumnName = "client_id", Length = 50, ColumnDescription = "客户端id", IsNullable = true)]
    public string? ClientId { get; set; }

    /// <summary>
    /// 客户端追踪编号
    /// </summary>
    [SugarColumn(ColumnName = "trace_id", Length = 50, ColumnDescription = "客户端追踪id", IsNullable = true)]
    public string? TraceId { get; set; }

    /// <summary>
    /// 访问ip地址
    /// </summary>
    [SugarColumn(ColumnName = "ip_address", Length = 50)]
    public string? IpAddress { get; set; }

    /// <summary>
    /// 登录状态
    /// </summary>
    [SugarColumn(ColumnName = "status", ColumnDataType = "tinyint", Length = 3, DefaultValue = "2")]
    public MsLoginStatusEnum Status { get; set; } = MsLoginStatusEnum.FAIL;
}
