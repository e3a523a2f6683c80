using Microsoft.AspNetCore.Authorization;

namespace BelraNo.Ms;

/// <summary>
/// 需要登录访问；[AllowAnonymous] 可放开单个接口
/// </summary>
public class MsAuthorizeAttribute : AuthorizeAttribute
{
    /// <summary>
    /// 超级管理员角色名（Tenant、User 身份的账号登录时获得）
    /// </summary>
    public const string SuperAdminRoleName = "SuperAdmin";
}
