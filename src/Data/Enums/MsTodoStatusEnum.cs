/*
 * Tracks a to-do item's state: pending 0, in progress 1, completed 2 and canceled 3.
 */
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Enums
{
    public enum MsTodoStatusEnum
    {

        [Display(Name = "待处理")]
        PENDING =0,
        [Display(Name = "处理中")]
        PROCESSED =1,
        [Display(Name = "已完成")]
        COMPLETED =2,
        [Display(Name = "已取消")]
        CANCELED=3
    }
}
