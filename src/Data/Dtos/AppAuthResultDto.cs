using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Ms.Data.Dtos;

/// <summary>
/// Result of an app sign-in, generic over the member type. Every collection is required, so callers
/// must pass empty lists rather than null.
/// </summary>
public class AppAuthResultDto<TAppMember>:IAppAuthResult where TAppMember:IAppMember
{
    /// <summary>
    /// 成员信息
    /// </summary>
    public required TAppMember Member { get; set; }

    /// <summary>
    /// 成员角色列表
    /// </summary>
    public required IEnumerable<AppRole> Roles { get; set; }
    /// <summary>
    /// 可访问的路由列表
    /// </summary>
    public required IEnumerable<AppRoute> Routes { get; set; }

    /// <summary>
    /// 可用菜单
    /// </summary>
    public required IEnumerable<AppMenuItem> Menus { get; set; }
    /// <summary>
    /// 拥有权限点位
    /// </summary>
    public required IEnumerable<AppPermissionPoint> PermissionPoints { get; set; }

}
