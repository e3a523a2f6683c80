using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Enums
{
    /// <summary>
    /// 菜单类型
    /// </summary>
    public enum MsMenuEnum
    {
        /// <summary>
        /// 菜单栏目
        /// </summary>
        [Display(Name = "菜单栏目")]
        PART = 1,
        /// <summary>
        /// 菜单项
        /// </summary>
        [Display(Name = "菜单项")]
        ITEM = 2,
        /// <summary>
        /// 系统菜单
        /// </summary>
        [Display(Name = "系统菜单")]
        SYSTEM = 3,
        /// <summary>
        /// 开发菜单
        /// </summary>
        [Display(Name = "开发菜单")]
        DEV = 4,

    }
}
