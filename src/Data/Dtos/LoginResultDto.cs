using BelraNo.Dataview;

namespace BelraNo.Ms.Data.Dtos;

/// <summary>
/// 用户登入结果
/// </summary>
public class LoginResultDto
{
    /// <summary>
    /// 账号
    /// </summary>
    public string Account { get; set; } = string.Empty;

    /// <summary>
    /// 头像
    /// </summary>
    public string? Avatar { get; set; }
    /// <summary>
    /// 邮箱
    /// </summary>
    public string? Email { get; set; }

    /// <summary>
    /// 锁定
    /// </summary>
    public YesOrNoEnum IsLock { get; set; } = YesOrNoEnum.否;

    /// <summary>
    /// 解锁时长
    /// </summary>
    public string? UnlockDuration { get; set; }
    /// <summary>
    /// 是否修改登入密码
    /// </summary>
    public bool? IsMidifyPassword { get; set; }
}
