/*
 * Maps per-request log rows. Each row stores the caller's IP, client and trace ids, HTTP method,
 * elapsed time, user name and request URI, plus a content payload serialized through BytesToJson
 * and an error flag. Client id, trace id and URI are indexed to speed lookups.
 */
using BelraNo.RequestExtensions.Logging;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// The index names start with "unique_", but the final false argument on each index makes it
    /// non-unique. Repeated client ids, trace ids and URIs are allowed.
    /// </summary>
    [SugarTable("mk_sys_request_logs", IsDisabledUpdateAll = true)]
    [SugarIndex($"unique_{{table}}_client_id", nameof(ClientId), OrderByType.Asc, false)]
    [SugarIndex($"unique_{{table}}_trace_id", nameof(TraceId), OrderByType.Asc, false)]
    [SugarIndex($"unique_{{table}}_request_uri", nameof(RequestUrl), OrderByType.Asc, false)]
    public class RequestLogEntity : BaseEntity
    {
        /// <summary>
        /// Most columns here are nullable, so a row can be written when a request detail is
        /// unavailable.
        /// </summary>
        [SugarColumn(ColumnName =  "ip_address", IsNullable = true, ColumnDescription = "IP地址", Length = 50)]
        public string IpAddress { get; set; }

        [SugarColumn(ColumnName = "client_id", IsNullable = true, ColumnDescription = "客户端id", Length = 50)]
        public string ClientId { get; set; }

        [SugarColumn(ColumnName = "trace_id", IsNullable = true, ColumnDescription = "客户端追踪id", Length = 50)]
        public string TraceId { get; set; }

        [SugarColumn(ColumnName = "http_method", IsNullable = true, ColumnDescription = "请求方法", Length = 10)]
        public string HttpMethod { get; set; }

        /// <summary>
        /// The elapsed time is in milliseconds and is not nullable, so every row has a value, even
        /// if it is 0.
        /// </summary>
        [SugarColumn(ColumnName = "time_operation_elapsed_milliseconds", ColumnDescription = "接口执行时间")]
        public long TimeOperationElapsedMilliseconds { get; set; }

        /// <summary>
        /// Defaults to an empty string, though the column also accepts null.
        /// </summary>
        [SugarColumn(ColumnName = "user_name", IsNullable = true, ColumnDescription = "用户名称", Length = 50)]
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// The URI allows up to 500 characters. The index on it is the one named request_uri.
        /// </summary>
        [SugarColumn(ColumnName = "request_uri", IsNullable = true, ColumnDescription = "请求地址", Length = 500)]
        public string RequestUrl { get; set; }

        /// <summary>
        /// 数据存储
        /// </summary>
        [SugarColumn(ColumnName = "content", IsNullable = true, ColumnDataType = "blob", SqlParameterDbType = typeof(BytesToJson))]
        public RequestLoggingData Content { get; set; }

        /// <summary>
        /// 1 marks an error request and 0 a normal one. Both defaults are 0.
        /// </summary>
        [SugarColumn(ColumnName = "is_error", ColumnDataType = "tinyint", ColumnDescription = "标注该请求是否是错误 1:是,0:否", Length = 1, DefaultValue = "0")]
        public int IsError { get; set; } = 0;
    }
}
