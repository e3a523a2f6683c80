/*
 * Marks a menu link as in-site (1) or external (2).
 */
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Enums
{
    public enum MsMenuUrlTypeEnum
    {
        [Display(Name = "站内链接")]
        INNER =1, [Display(Name = "站外链接")]
        OUTER =2
    }
}
