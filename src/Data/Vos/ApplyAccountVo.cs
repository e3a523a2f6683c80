/*
 * Declares request bodies for login, password reset, password change and account application.
 * Every one except ModifyPasswordVo inherits the required Account and VCode fields from
 * AccountVCodeVo.
 */
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Vos;

public class AccountVCodeVo
{
    /// <summary>
    /// The empty-string default fails Required, so a request that leaves out Account is rejected.
    /// </summary>
    [Required(ErrorMessage = "帐号不能为空")]
    public string Account { get; set; } = "";

    [Required(ErrorMessage = "验证码不能为空")]
    public string VCode { get; set; } = "";
}

/// <summary>
/// 重置密码
/// </summary>
public class ResetPasswordVo : AccountVCodeVo
{

}

public class LoginVo : AccountVCodeVo
{

    /// <summary>
    /// A password shorter than 16 characters fails with the format message.
    /// </summary>
    [Required(ErrorMessage = "密码不能为空"), MinLength(16, ErrorMessage = "密码格式有误")]
    public string Password { get; set; } = "";
}

/// <summary>
/// This class does not inherit AccountVCodeVo, so it asks for no account or verification code.
/// </summary>
public class ModifyPasswordVo
{
    [Required(ErrorMessage = "密码不能为空")]
    public string Password { get; set; } = "";

    [Required(ErrorMessage = "新密码不能为空")]
    public string NewPassword { get; set; } = "";
}

public class ApplyAccountVo : AccountVCodeVo
{
    public string? NickName { get; set; }
    [Required(ErrorMessage = "邮件地址不能为空"), EmailAddress(ErrorMessage = "邮件地址格式有误")]
    public string Email { get; set; } = string.Empty;
    [Required(ErrorMessage = "名称不能为空")]
    public string Name { get; set; } = string.Empty;

    public string? Phone { get; set; }
}
