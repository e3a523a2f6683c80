/*
 * Records one login attempt per row: account, client and trace ids, IP address and outcome.
 */
using BelraNo.Ms.Data.Enums;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_member_login_records", IsDisabledUpdateAll = true)]
    public class MsMemberLoginRecordEntity:BaseEntity
    {
        /// <summary>
        /// Account allows 100 characters, more than the 50 on the member table, so any attempted
        /// account text up to that length fits.
        /// </summary>
        [SugarColumn(ColumnName = "account", Length = 100)]
        public string Account { get; set; }

        /// <summary>
        /// Client and trace ids are nullable, so a row can be stored without them.
        /// </summary>
        [SugarColumn(ColumnName = "client_id", IsNullable = true, ColumnDescription = "客户端id", Length = 50)]
        public string ClientId { get; set; }

        [SugarColumn(ColumnName = "trace_id", IsNullable = true, ColumnDescription = "客户端追踪id", Length = 50)]
        public string TraceId { get; set; }

        [SugarColumn(ColumnName = "ip_address", Length = 50)]
        public string IpAddress { get; set; }

        /// <summary>
        /// The C# default is FAIL and the column has its own default, so a record counts as failed
        /// unless a status is set.
        /// </summary>
        [SugarColumn(ColumnName = "status", ColumnDataType = "tinyint", Length = 3, DefaultValue = "2")]
        public MsLoginStatusEnum Status { get; set; } = MsLoginStatusEnum.FAIL;
    }
}
