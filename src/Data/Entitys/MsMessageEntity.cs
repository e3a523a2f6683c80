/*
 * Maps stored messages. Sender and related record ids are optional. The body is a blob, the type
 * is a free string defaulting to "Message", the notification methods are a comma-separated list
 * defaulting to "MS", and the title is required. MsMemberMessageDv joins Title and Type from here.
 */
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_messages", IsDisabledUpdateAll = true)]
    public class MsMessageEntity : BaseEntity
    {
        /// <summary>
        /// Nullable, so a message can have no sender.
        /// </summary>
        [Display(Name = "发送者")]
        [SugarColumn(ColumnName = "sender_id", ColumnDescription = "发送者")]
        public long? SenderId { set; get; }

        /// <summary>
        /// Optional id of the data the message refers to. Which table it points to is not set here.
        /// </summary>
        [Display(Name = "关联消息的数据")]
        [SugarColumn(ColumnName = "rec_id", ColumnDescription = "关联消息的数据")]
        public long? RecId { set; get; }

        /// <summary>
        /// Stored as a blob through BytesToStringConvert. The property has no initializer, so it
        /// may be null.
        /// </summary>
        [Display(Name = "消息内容")]
        [SugarColumn(ColumnName = "content", ColumnDataType = "blob", SqlParameterDbType = typeof(BytesToStringConvert), ColumnDescription = "消息内容")]
        public string Content { set; get; }

        /// <summary>
        /// The type is a plain string up to 30 characters, not an enum, so any value is accepted.
        /// </summary>
        [Display(Name = "消息类型")]
        [SugarColumn(ColumnName = "type", Length = 30, ColumnDescription = "消息类型", DefaultValue = "Message")]
        public string Type { set; get; } = "Message";

        /// <summary>
        /// Several notification methods are stored in one string separated by commas, for example
        /// "MS" alone by default.
        /// </summary>
        [Display(Name = "通知类型")]
        [SugarColumn(ColumnName = "notification_type", Length = 200, ColumnDescription = "通知方式，多个通知逗号分隔", DefaultValue = "MS")]
        public string NotificationType { set; get; } = "MS";

        [Display(Name = "消息标题")]
        [Required(ErrorMessage = "{0}不能为空")]
        [SugarColumn(ColumnName = "title", Length = 150, ColumnDescription = "消息标题")]
        public string Title { set; get; } = string.Empty;
    }
}
