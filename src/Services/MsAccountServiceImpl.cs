/*
 * Serves login and access data for MsAccount rows through SimpleClient's helpers and Context.
 * Accounts with the Tenant or User identity count as super and get every route, permission and
 * role. Others reach these only through their MsAccountRole links. Menus are derived from the
 * accessible routes, and the password methods replace the stored encrypted password, with
 * generation and email handed to the member service.
 */
using BelraNo.Authorization;
using BelraNo.Dataview;
using BelraNo.DependencyInjection;
using BelraNo.FriendlyException;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Services
{
    /// <summary>
    /// 账号服务实现（MsMemberServiceImpl 在账号表上的对应版本）
    /// </summary>
    /// <param name="db"></param>
    /// <param name="memberService">makes and mails the passwords, as for members</param>
    public class MsAccountServiceImpl(ISqlSugarClient db, IMsMemberService memberService) : SimpleClient<MsAccount>(db), IMsAccountService, ISingleton, IPrivateDependency
    {
        /// <summary>
        /// Tenant and User identities are super accounts, as MsAppServiceImpl decides it.
        /// </summary>
        private static bool IsSuper(MsAccount member) => member.Identity is AccountIdentityEnum.Tenant or AccountIdentityEnum.User;

        /// <summary>
        /// 初始账号密码：明文与加密后的密码
        /// </summary>
        public virtual (string, string) CreatePassword() => memberService.CreatePassword();

        /// <summary>
        /// 通过role列表获取账号
        /// </summary>
        public List<MsAccount> GetMemberByRoleIds(List<long> roles)
        {
            // Returns MsAccount objects with only Id set, one per account-role row, so an account
            // holding two of the given roles appears twice.
            return Context.Queryable<MsAccountRole>()
                .Where(ar => roles.Contains(ar.RoleId))
                .Select(ar => new MsAccount
                {
                    Id = ar.AccountId
                })
                .ToList();
        }

        /// <summary>
        /// 发送密码邮件
        /// </summary>
        public virtual Task SendPasswordEmail(string emailAddress, string password) => memberService.SendPasswordEmail(emailAddress, password);

        /// <summary>
        /// 获取登录账号基础信息：只取有效、未删除的账号
        /// </summary>
        public virtual MsAccount? GetBaseMemberInfo(string account)
        {
            // One input is compared against account name, email and phone alike. If several valid,
            // undeleted rows match, GetFirst gives just one of them.
            return this.GetFirst(a => (a.Account == account || a.Email == account || a.Phone == account) && a.Valid == YesOrNoEnum.YES && a.IsDelete == YesOrNoEnum.NO);
        }

        /// <summary>
        /// 获取登录账号可访问的路由
        /// </summary>
        public virtual List<MsRoute> GetLoginMemberAccessibleRoutes(MsAccount member)
        {
            if (IsSuper(member))
            {
                return Context.Queryable<MsRoute>().ToList();
            }
            // The query starts from role-route links and keeps those whose role this account
            // holds. A route granted through two roles comes back once for each.
            return Context.Queryable<MsRoute>()
                .RightJoin<MsRoleRoute>((a, b) => a.Id == b.RouteId)
                .InnerJoin<MsAccountRole>((a, b, c) => b.RoleId == c.RoleId)
                .Where((a, b, c) => c.AccountId == member.Id)
                .ToList();
        }

        /// <summary>
        /// 获取登录账号可访问的菜单：可访问路由的菜单及其上级菜单，图标与标题缺省时取路由的
        /// </summary>
        public virtual List<MsMenu> GetLoginMemberAccessibleMenus(MsAccount member)
        {
            var routes = GetLoginMemberAccessibleRoutes(member);
            var routeIds = routes.Select(route => route.Id).ToList();
            // Both sorts are descending. SqlSugar adds the second sort after the first, so Sort
            // leads and CreatedAt breaks ties, and the filtering below keeps this order in the
            // result.
            var allMenus = Context.Queryable<MsMenu>().OrderByDescending(item => item.Sort).OrderByDescending(item => item.CreatedAt).ToList();

            var accessibleMenuIds = new HashSet<long>();
            // Only menus tied to an accessible route start a walk, so a menu with no RouteId is
            // returned only as the ancestor of one.
            foreach (var menu in allMenus.Where(menu => menu.RouteId != null && routeIds.Contains(menu.RouteId.Value)))
            {
                //当成员菜单出现时向上查找父ID
                for (var current = menu; current != null && accessibleMenuIds.Add(current.Id);)
                {
                    // A Pid that matches no loaded menu ends the walk with null.
                    current = current.Pid is null ? null : allMenus.FirstOrDefault(parent => parent.Id == current.Pid);
                }
            }

            return allMenus
                .Where(menu => accessibleMenuIds.Contains(menu.Id))
                .Select(item =>
                {
                    // Ancestor menus with no route, or with a route not granted, find nothing here
                    // and get an empty icon or title where their own is empty. Items are changed
                    // in place.
                    var route = routes.Find(r => r.Id == item.RouteId);
                    if (string.IsNullOrEmpty(item.Icon))
                    {
                        item.Icon = route?.Icon ?? "";
                    }
                    if (string.IsNullOrEmpty(item.Title))
                    {
                        item.Title = route?.Title ?? "";
                    }
                    return item;
                })
                .ToList();
        }

        /// <summary>
        /// 获取登录账号权限点
        /// </summary>
        public virtual List<Permission> GetLoginMemberPermissionPoints(MsAccount member)
        {
            if (IsSuper(member))
            {
                return Context.Queryable<Permission>().ToList();
            }
            // Passing false takes the roles from the account-role join, not the whole role table.
            var roleIds = GetMemberRoles(member.Id, false).Select(role => role.Id).ToList();
            // Permissions come through role-permission links on PermissionPointDefId, so a
            // permission granted by several roles repeats.
            return Context.Queryable<Permission>()
                .RightJoin<MsRolePermission>((a, b) => a.Id == b.PermissionPointDefId)
                .Where((a, b) => roleIds.Contains(b.RoleId))
                .ToList();
        }

        #region --------- 重置(初始化)账号密码  --------

        /// <summary>
        /// 重置账号密码，按配置发送邮件
        /// </summary>
        public virtual async Task<string> ResetPassword(MsAccount member)
        {
            (string password, string encryptedPassword) = CreatePassword();
            // Only the encrypted form is written, together with the update time. The plain text is
            // returned and may be mailed.
            var edit = await Context.Updateable<MsAccount>()
                .SetColumns(it => new MsAccount
                {
                    Password = encryptedPassword,
                    PasswordUpdateDatetime = DateTime.Now
                })
                .Where(a => a.Id == member.Id)
                .ExecuteCommandAsync();

            // A count of zero means no row had this Id, which leads to the error below.
            if (edit > 0)
            {
                // Mail is sent only when the account has an address and UseResetPasswordEmail is
                // on in MsSettings.
                if (!string.IsNullOrEmpty(member.Email) && MkApp.GetOptions<MsSettingsOptions>().UseResetPasswordEmail)
                {
                    // The returned task is discarded, not awaited, so the reset returns without
                    // waiting for the mail, and a fault in that task does not fail the reset.
                    _ = SendPasswordEmail(member.Email, password);
                }
                return password;
            }
            throw Oops.Bah("重置失败,请联系管理员!");
        }

        /// <summary>
        /// 重置账号密码
        /// </summary>
        public virtual Task<string> ResetPassword(string account)
        {
            // Finds the account the way login does, by account name, email or phone, and only
            // among valid, undeleted accounts.
            var member = GetBaseMemberInfo(account) ?? throw Oops.Bah("重置失败,当前账号不存在!");
            return ResetPassword(member);
        }

        /// <summary>
        /// 重置账号密码
        /// </summary>
        public virtual Task<string> ResetPassword(long id)
        {
            // Lookup by Id has no Valid or IsDelete check, unlike lookup by account name.
            var member = GetFirst(a => a.Id == id) ?? throw Oops.Bah("重置失败,当前账号不存在!");
            return ResetPassword(member);
        }

        /// <summary>
        /// 修改密码：member 带账号ID与当前密码
        /// </summary>
        public virtual void ModifyPassword(MsAccount member, string password)
        {
            // The Where also requires the stored password to equal member.Password, so a wrong or
            // stale current password updates no row and throws below. The new password is written
            // exactly as passed in.
            var edit = Context.Updateable<MsAccount>()
                .SetColumns(a => a.Password == password)
                .SetColumns(a => a.PasswordUpdateDatetime == DateTime.Now)
                .Where(a => a.Id == member.Id && a.Password == member.Password)
                .ExecuteCommand();
            if (edit <= 0)
            {
                throw Oops.Bah("密码修改失败,请联系管理员!");
            }
        }
        #endregion

        /// <summary>
        /// 账号角色
        /// </summary>
        public virtual List<MsRole> GetMemberRoles(long memberId, bool isSuper)
        {
            // A super caller gets every role. Otherwise the Where on the joined table keeps only
            // the roles linked to memberId, even though the join is a left join.
            if (isSuper)
            {
                return Context.Queryable<MsRole>().ToList();
            }
            return Context.Queryable<MsRole>()
                .LeftJoin<MsAccountRole>((role, accountRole) => role.Id == accountRole.RoleId)
                .Where((role, accountRole) => accountRole.AccountId == memberId)
                .ToList();
        }
    }
}
