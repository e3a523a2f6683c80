/*
 * Defines the login failure exceptions, each carrying the attempted account name so
 * LoginActionAttribute can write it to the login log. The lock and password-security variants also
 * attach a LoginResultDto payload for the client.
 */
using BelraNo.FriendlyException;
using BelraNo.Ms.Data.Dtos;

namespace BelraNo.Ms.Exceptions;


public class LoginFailException : AppFriendlyException
{
    public string LoginAccount { get; set; }

    public LoginFailException(string loginAccount, string message = "登录失败！") : base(message, 400)
    {
        LoginAccount = loginAccount;
        StatusCode = StatusCodes.Status400BadRequest;
    }
}

public class LoginLockException : LoginFailException
{
    /// <summary>
    /// Attaches IsLock set to YES and the unlock duration converted to a string.
    /// </summary>
    public LoginLockException(string loginAccount, double unlockDuration) : base(loginAccount, "登录异常,该账号已锁定!")
    {
        SetData(new LoginResultDto()
        {
            IsLock = Dataview.YesOrNoEnum.YES,
            UnlockDuration = unlockDuration.ToString() ?? "",
        });
    }
}

public class PasswordSecurityException : LoginFailException
{
    /// <summary>
    /// A null message falls back to the default text, and the payload sets IsMidifyPassword to
    /// true.
    /// </summary>
    public PasswordSecurityException(string loginAccount, string? message = null) :
        base(loginAccount, message ?? "密码安全存在微信,请前去修改密码!")
    {
        SetData(new LoginResultDto()
        {
            IsMidifyPassword = true,
        });
    }
}
