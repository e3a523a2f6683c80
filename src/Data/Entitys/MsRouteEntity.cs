/*
 * Maps front-end route definitions. Name and Title each carry a unique index. Icon, name, title
 * and route text appear in dataview forms and columns. A route may belong to a menu through
 * MenuId.
 */
using BelraNo.Dataview;
using SqlSugar;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Entitys
{
    [SugarTable("mk_sys_routes", IsDisabledUpdateAll = true)]
    [SugarIndex($"unique_{{table}}_Name", nameof(Name), OrderByType.Asc, true)]
    [SugarIndex($"unique_{{table}}_Title", nameof(Title), OrderByType.Asc, true)]
    public class MsRouteEntity : BaseEntity
    {
        /// <summary>
        /// Nullable, so a route can exist without a menu.
        /// </summary>
        [SugarColumn(ColumnName = "menu_id")]
        public long? MenuId { set; get; }

        /// <summary>
        /// The icon has no default, unlike the other strings, so it can be null.
        /// </summary>
        [DataviewFormItem]
        [DataviewColumn]
        [Display(Name = "图标")]
        [SugarColumn(ColumnName = "icon_name", Length = 50)]
        public string IconName { set; get; }

        /// <summary>
        /// Duplicate names are rejected by the unique index on Name.
        /// </summary>
        [DataviewFormItem]
        [DataviewColumn]
        [Display(Name = "路由名称")]
        [SugarColumn(ColumnName = "name", Length = 100)]
        public string Name { set; get; } = string.Empty;

        /// <summary>
        /// Duplicate titles are rejected by the unique index on Title.
        /// </summary>
        [DataviewFormItem]
        [DataviewColumn]
        [Display(Name = "路由标题")]
        [SugarColumn(ColumnName = "title", Length = 100)]
        public string Title { set; get; } = string.Empty;

        /// <summary>
        /// Holds the route definition text, up to 255 characters.
        /// </summary>
        [DataviewFormItem]
        [DataviewColumn]
        [Display(Name = "路由定义")]
        [SugarColumn(ColumnName = "route", Length =255)]
        public string Route { get; set; } = string.Empty;
    }
}
