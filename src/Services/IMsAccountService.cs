using BelraNo.Authorization;
using BelraNo.Ms.Data.Dtos;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Services;

/// <summary>
/// 成员接口
/// </summary>
public interface IMsAccountService : ISimpleClient<MsAccount> {
    /// <summary>
    /// 生成密码
    /// </summary>
    (string, string) CreatePassword();

    /// <summary>
    /// Sends a generated password by email.
    /// </summary>
    Task SendPasswordEmail(string emailAddress, string password);

    /// <summary>
    /// 获取成员基础信息
    /// </summary>
    /// <param name="account"></param>
    MsAccount GetBaseMemberInfo(string account);
    /// <summary>
    /// 重置密码
    /// </summary>
    /// <param name="account"></param>
    /// <returns>新密码</returns>
    Task<string> ResetPassword(string account);
    /// <summary>
    /// 重置密码
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task<string> ResetPassword(long id);
    /// <summary>
    /// 重置密码
    /// </summary>
    /// <param name="member"></param>
    /// <returns>新密码</returns>
    Task<string> ResetPassword(MsAccount member);
 
    /// <summary>
    /// The member carries the id and the current password; the second argument is the new password.
    /// </summary>
    void ModifyPassword(MsAccount member, string password);


    /// <summary>
    /// Returns members that hold any of the given roles.
    /// </summary>
    List<MsAccount> GetMemberByRoleIds(List<long> roles);

    /// <summary>
    /// 获取成员角色列表
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="isSuper"></param>
    /// <returns></returns>
    List<MsRole> GetMemberRoles(long memberId, bool isSuper);

    /// <summary>
    /// These work from the member entity and back IAppAuthResult's routes, menus and permission
    /// points.
    /// </summary>
    List<MsRoute> GetLoginMemberAccessibleRoutes(MsAccount member);
    List<MsMenu> GetLoginMemberAccessibleMenus(MsAccount member);

    List<Permission> GetLoginMemberPermissionPoints(MsAccount member);
     }
