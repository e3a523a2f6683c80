using BelraNo.Ms.Data.Enums;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// Maps member to-do items. Each item has a handling member, an optional deadline, related
    /// member ids, a title and content, a priority and a processing status.
    /// </summary>
    [SugarTable("mk_sys_member_todos", IsDisabledUpdateAll = true)]
    public class MsMemberTodoEntity:BaseEntity
    {
        /// <summary>
        /// Required does not reject 0 here because long always has a value. Only the nullable and
        /// string fields can actually be empty.
        /// </summary>
        [Display(Name = "处理成员")]
        [Required(ErrorMessage = "{0}不能为空")]
        [SugarColumn(ColumnName = "member_id", ColumnDescription = "处理成员")]
        public long MemberId { set; get; }

        /// <summary>
        /// Nullable, so a to-do can have no deadline.
        /// </summary>
        [Display(Name = "截止时间")]
        [SugarColumn(ColumnName = "deadline", ColumnDescription = "截止时间")]
        public DateTime? Deadline { set; get; }

        /// <summary>
        /// IsArray stores the id list as one array column, not in a separate link table.
        /// </summary>
        [Display(Name = "关联人")]
        [SugarColumn(ColumnName = "related_memberids", IsArray = true, ColumnDescription = "关联人")]
        public List<long> RelatedMemberIds { set; get; }

        /// <summary>
        /// The Intro property maps to the "title" column, not to a column named intro, and holds up
        /// to 150 characters.
        /// </summary>
        [Display(Name = "待办简介")]
        [Required(ErrorMessage = "{0}不能为空")]
        [SugarColumn(ColumnName = "title", Length = 150, ColumnDescription = "待办简介")]
        public string Intro { set; get; } = string.Empty;

        /// <summary>
        /// Stored as a blob and converted between bytes and string by BytesToStringConvert.
        /// </summary>
        [Display(Name = "待办内容")]
        [Required(ErrorMessage = "{0}不能为空")]
        [SugarColumn(ColumnName = "content", ColumnDataType = "blob", SqlParameterDbType = typeof(BytesToStringConvert), ColumnDescription = "待办内容")]
        public string Content { set; get; } = string.Empty;

        /// <summary>
        /// A new to-do is Normal priority unless set.
        /// </summary>
        [Display(Name = "优先级")]
        [Required(ErrorMessage = "{0}不能为空")]
        [SugarColumn(ColumnName = "priority", ColumnDescription = "优先级")]
        public MsTodoPriorityEnum Priority { set; get; } = MsTodoPriorityEnum.Normal;

        /// <summary>
        /// A new to-do starts as PENDING.
        /// </summary>
        [Display(Name = "处理状态")]
        [Required(ErrorMessage = "{0}不能为空")]
        [SugarColumn(ColumnName = "status", ColumnDescription = "处理状态")]
        public MsTodoStatusEnum Status { set; get; } = MsTodoStatusEnum.PENDING;
    }
}
