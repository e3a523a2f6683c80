/*
 * Maps permission point definitions, each tied to a menu. Each has a required key and name, both
 * shown in dataview forms and columns.
 */
using BelraNo.Dataview;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_permission_point_defs",IsDisabledUpdateAll = true)]
    public class MsPermissionPointDefEntity : BaseEntity
    {
        /// <summary>
        /// A plain long with no default value, so a definition saved without a menu id gets 0.
        /// </summary>
        [SugarColumn(ColumnName = "menu_id")]
        public long MenuId {  set; get; }

        /// <summary>
        /// The error message is fixed text and does not use the {0} display-name placeholder.
        /// </summary>
        [DataviewFormItem]
        [DataviewColumn]
        [Required(ErrorMessage = "权限点位标识不能为空")]
        [Display(Name = "权限点位标识")]
        [SugarColumn(ColumnName = "key")]
        public string Key { get; set; } = string.Empty;

        [DataviewFormItem]
        [DataviewColumn]
        [Required(ErrorMessage = "权限点位名称不能为空")]
        [Display(Name = "权限点位名称")]
        [SugarColumn(ColumnName = "name")]
        public string Name { get; set; } = string.Empty;
    }
}
