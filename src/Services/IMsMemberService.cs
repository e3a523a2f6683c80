/*
 * Declares member operations on top of the SqlSugar simple client for MsMemberEntity. They cover
 * creating, resetting, changing and emailing passwords, and looking members up by account or role.
 * They also give the roles, routes, menus and permission points that a logged-in member can reach.
 */
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Services;

public interface IMsMemberService : ISimpleClient<MsMemberEntity>
{
  (string password, string encryptedPassword) CreatePassword();
  Task SendPasswordEmail(string emailAddress, string password);
  MsMemberEntity GetBaseMemberInfo(string account);
  Task<string> ResetPassword(string account);
  Task<string> ResetPassword(long id);
  Task<string> ResetPassword(MsMemberEntity member);
  void ModifyPassword(MsMemberEntity member, string password);
  List<MsMemberEntity> GetMemberByRoleIds(List<long> roles);
  List<MsRoleEntity> GetMemberRoles(long memberId, bool isSuper);
  List<MsRouteEntity> GetLoginMemberAccessibleRoutes(MsMemberEntity member);
  List<MsMenuEntity> GetLoginMemberAccessibleMenus(MsMemberEntity member);
  List<MsPermissionPointDefEntity> GetLoginMemberPermissionPoints(MsMemberEntity member);
}
