/*
 * Classifies menu entries as a column, an item, a system menu or a development menu, valued 1
 * through 4, as AppMenuItem.Type holds.
 */
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Enums {
    public enum MsMenuTypeEnum {
        [Display(Name = "菜单栏目")]
        PART = 1,
        [Display(Name = "菜单项")]
        ITEM = 2,
        [Display(Name = "系统菜单")]
        SYSTEM = 3,
        [Display(Name = "开发菜单")]
        DEV = 4
    }
}
