using BelraNo.Ms.Data.Enums;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Vos;

public class TodoModifyStatusVo
{
    /// <summary>
    /// Id is a non-nullable long, so a request without it binds as 0 and still passes Required.
    /// </summary>
    [Required(ErrorMessage = "待办id不能为空！")]
    public long Id { get; set; }
    [Required(ErrorMessage = "状态不能为空！")]
    public MsTodoStatusEnum Status { get; set; }
}
