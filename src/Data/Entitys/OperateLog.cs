using BelraNo.Dataview;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 操作日志表
/// </summary>
[SugarTable("mk_ms_operate_logs", IsDisabledUpdateAll = true)]
public class OperateLog : BaseEntity
{
    /// <summary>
    /// 描述
    /// </summary>
    [SugarColumn(ColumnName= "desc")]
    public string? Desc { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [SugarColumn(ColumnName = "content")]
    public string? Content { get; set; }
}

/// <summary>
/// 请求日志表
/// </summary>
[SugarTable("mk_ms_request_logs", IsDisabledUpdateAll = true)]
[SugarIndex("unique_{table}_client_id", nameof(ClientId), OrderByType.Asc, false)]
[SugarIndex("unique_{table}_trace_id", nameof(TraceId), OrderByType.Asc, false)]
[SugarIndex("unique_{table}_request_uri", nameof(RequestUrl), OrderByType.Asc, false)]
public class RequestLog : BaseEntity
{
    /// <summary>
    /// ip地址
    /// </summary>
    [SugarColumn(ColumnName="ip_address", Length=50,ColumnDescription="IP地址", IsNullable=true)]
    public string? IpAddress { get; set; }
    /// <summary>
    /// 客户端id
    /// </summary>
    [SugarColumn(ColumnName="client_id", Length=50,ColumnDescription="客户端id", IsNullable=true)]
    public string? ClientId { get; set; }
    /// <summary>
    /// 跟踪id
    /// </summary>
    [SugarColumn(ColumnName="trace_id", Length=50,ColumnDescription="客户端追踪id", IsNullable=true)]
    public string? TraceId { get; set; }
    /// <summary>
    /// 请求方法
    /// </summary>
    [SugarColumn(ColumnName="http_method", Length=10,ColumnDescription="请求方法", IsNullable=true)]
    public string? HttpMethod { get; set; }
    /// <summary>
    /// 接口请求耗时
    /// </summary>
    [SugarColumn(ColumnName="time_operation_elapsed_milliseconds",ColumnDescription="接口执行时间")]
    public long TimeOperationElapsedMilliseconds { get; set; }
    /// <summary>
    /// 请求地址
    /// </summary>
    [SugarColumn(ColumnName="request_uri", Length=500,ColumnDescription="请求地址", IsNullable=true)]
    public string? RequestUrl { get; set; }

    /// <summary>
    /// 请求内容
    /// </summary>
    [SugarColumn(ColumnName="content",ColumnDataType="blob",IsNullable=true,SqlParameterDbType = typeof(BytesToJson))]
    public BelraNo.RequestExtensions.Logging.RequestLoggingData? Content { get; set; }
    /// <summary>
    /// 操作用户名称
    /// </summary>
    [SugarColumn(ColumnName="user_name", Length=50,ColumnDescription="用户名称", IsNullable=true)]
    public string? UserName { get; set; } = string.Empty;
    /// <summary>
    /// 是否是异常
    /// </summary>
    [SugarColumn(ColumnName = "is_error",ColumnDataType="tinyint",Length=1,ColumnDescription="标注该请求是否是错误 1:是,0:否", DefaultValue = "0")]
    public int IsError { get; set; } = 0;
}
