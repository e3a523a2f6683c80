/*
 * Ranks to-do priority from low (0) through normal (1) to urgent (2), so a higher value means more
 * urgent.
 */
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Enums
{
    /// <summary>
    /// 待办优先级
    /// </summary>
    public enum MsTodoPriorityEnum
    {
        [Display(Name = "低级")]
        LOW =0,
        [Display(Name = "一般")]
        Normal =1,
        [Display(Name = "紧急")]
        High =2
    }
}
