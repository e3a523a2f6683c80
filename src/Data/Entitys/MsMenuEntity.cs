/*
 * Maps menu entries into a tree: Pid points to the parent menu and RouteId to a bound route. The
 * fields marked DataviewFormItem carry a title, type, icon, URL, URL type and sort order.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Enums;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// The unique index spans Id and Title together.
    /// </summary>
    [SugarTable("mk_sys_menus",IsDisabledUpdateAll = true)]
    [SugarIndex($"unique_{{table}}_Id_Title", nameof(Id), OrderByType.Asc, nameof(Title), OrderByType.Asc, true)]
    public class MsMenuEntity:BaseEntity
    {
        /// <summary>
        /// 父菜单
        /// </summary>
        [Display(Name = "父菜单")]
        [SugarColumn(ColumnName = "pid")]
        public long? Pid { set; get; }

        /// <summary>
        /// Has no Display name or Required check, unlike the other form fields, so a menu can be
        /// saved without a URL.
        /// </summary>
        [DataviewFormItem]
        [SugarColumn(ColumnName = "url", Length = 255)]
        public string Url { set; get; }

        /// <summary>
        /// 绑定路由
        /// </summary>
        [Display(Name = "绑定路由")]
        [SugarColumn(ColumnName = "route_id")]
        public long? RouteId { set; get; }

        [Display(Name = "菜单标题")]
        [Required(ErrorMessage = "{0}不能为空")]
        [DataviewFormItem]
        [SugarColumn(ColumnName = "title", Length = 100)]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// ITEM is the C# default, and the column has its own default.
        /// </summary>
        [Display(Name = "菜单类型")]
        [Required(ErrorMessage = "{0}必填")]
        [DataviewFormItem]
        [SugarColumn(ColumnName = "type", ColumnDataType = "tinyint", Length = 3, DefaultValue = "2")]
        public MsMenuTypeEnum Type { set; get; } = MsMenuTypeEnum.ITEM;

        /// <summary>
        /// New menus use the "mdi-menu" icon unless another is given.
        /// </summary>
        [Display(Name = "菜单图标")]
        [Required(ErrorMessage = "{0}必填")]
        [DataviewFormItem]
        [SugarColumn(ColumnName = "icon_name", Length = 50)]
        public string IconName { set; get; } = "mdi-menu";

        /// <summary>
        /// IsOnlyIgnoreInsert leaves this column out of inserts, so a new row takes the column
        /// default, not the INNER property value. Updates do write the property.
        /// </summary>
        [Display(Name = "链接类型")]
        [Required(ErrorMessage = "{0}必填")]
        [DataviewFormItem]
        [SugarColumn(ColumnName = "url_type", Length = 3, ColumnDataType = "tinyint", DefaultValue = "1", IsOnlyIgnoreInsert = true)]
        public MsMenuUrlTypeEnum UrlType { set; get; } = MsMenuUrlTypeEnum.INNER;

        /// <summary>
        /// Sorting defaults to 0 in both the property and the column.
        /// </summary>
        [Display(Name = "菜单排序序号")]
        [Required(ErrorMessage = "{0}必填")]
        [DataviewFormItem]
        [SugarColumn(ColumnName = "sort", DefaultValue = "0")]
        public long Sort { set; get; } = 0;
    }
}
