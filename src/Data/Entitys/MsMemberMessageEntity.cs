/*
 * Links a member to a message and tracks whether that member has read it. It implements
 * IMemberDataFilter.
 */
using BelraNo.Ms.Filters;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_member_messages", IsDisabledUpdateAll = true)]
    public class MsMemberMessageEntity : BaseEntity, IMemberDataFilter
    {
        /// <summary>
        /// The stored member id. AccountId below reads and writes this same value and has no column
        /// of its own.
        /// </summary>
        [SugarColumn(ColumnName = "member_id", ColumnDescription = "成员id")]
        public long MemberId { get; set; }

        /// <summary>
        /// The member's account id, read by the member data filter.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public long AccountId { get => MemberId; set => MemberId = value; }

        /// <summary>
        /// Points to an MsMessageEntity row. MsMemberMessageDv joins on it to get the title and
        /// type.
        /// </summary>
        [SugarColumn(ColumnName = "message_id", ColumnDescription = "消息id")]
        public long MessageId { get; set; }

        /// <summary>
        /// IsOnlyIgnoreInsert leaves this column out of inserts, so new rows take the database
        /// default of 0 (unread). Updates can still set it.
        /// </summary>
        [SugarColumn(ColumnName = "is_read", DefaultValue = "0", IsOnlyIgnoreInsert = true, ColumnDataType = "tinyint", Length = 1, ColumnDescription = "是否已读")]
        public int IsRead { get; set; }
    }
}
