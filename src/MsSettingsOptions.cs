namespace BelraNo.Ms;

/// <summary>
/// 模块配置，绑定自 MsSettings
/// </summary>
public class MsSettingsOptions
{
    /// <summary>
    /// 消息类型：类型 => 说明
    /// </summary>
    public Dictionary<string, string> MessageTypes { get; set; } = [];

    /// <summary>
    /// 是否启用登录错误锁定
    /// </summary>
    public bool UseLoginErrerLock { get; set; }

    /// <summary>
    /// 允许的登录错误次数
    /// </summary>
    public int AllowLoginMaxErrCount { get; set; }

    /// <summary>
    /// 锁定时长（分钟）
    /// </summary>
    public int LoginErrerLockDuration { get; set; }

    /// <summary>
    /// 密码更新周期（天），0 不检查
    /// </summary>
    public int PasswordUpdateTimeCycle { get; set; }

    /// <summary>
    /// 重置密码后是否发送邮件
    /// </summary>
    public bool UseResetPasswordEmail { get; set; }

    /// <summary>
    /// 是否启用IP访问控制
    /// </summary>
    public bool UseIpAccessControl { get; set; }

    /// <summary>
    /// 请求日志保留天数
    /// </summary>
    public int RequestLogExpiration { get; set; }

    /// <summary>
    /// 操作日志保留天数
    /// </summary>
    public int OperateLogExpiration { get; set; }

    /// <summary>
    /// 登录日志保留天数
    /// </summary>
    public int LoginLogExpiration { get; set; }

    /// <summary>
    /// 已读成员消息的保留天数（负数，清理任务加到当天）
    /// </summary>
    public int MemberMessageExpiration { get; set; }
}
