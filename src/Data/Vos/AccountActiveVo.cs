/*
 * Request body for an account approval, holding the account id, the roles to assign, a memo and
 * ApproveResult. Range checks ApproveResult as a number from 0 to 1, so a value of "2" is
 * rejected.
 */
using BelraNo.Ms.Data.Entitys;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Vos;

public class AccountActiveVo
{
    [Required(ErrorMessage = "激活账户id不能为空")]
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// 分配角色
    /// </summary>
    public List<MsRole>? Roles { get; set; }
    /// <summary>
    /// 审批意见
    /// </summary>
    public string? Memo { get; set; }
    /// <summary>
    /// 审批结果 1=》通过，0=》拒绝
    /// </summary>
    [Required(ErrorMessage = "审批结果不能为空"), Range(0, 1, ErrorMessage = "审批结果数据有误")]
    public string ApproveResult { get; set; } = string.Empty;
}
