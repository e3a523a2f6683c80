/*
 * Member account service over the member table. It creates and stores password hashes, resets or
 * changes passwords, and finds members by account, email or phone. It also resolves the roles,
 * routes, menus and permission points a member may use. Members with IsSuper equal to 1 get every
 * route, role and permission point; other members get only what their role links grant. Menu
 * access builds on route access, adding every ancestor of each reachable menu.
 */
using BelraNo.Ms.Data.Entitys;
using BelraNo.DataEncryption;
using BelraNo.DependencyInjection;
using BelraNo.FriendlyException;
using BelraNo.Supports;
using SqlSugar;
using BelraNo.Supports.DistributedIDGenerator;

namespace BelraNo.Ms.Services
{
    /// <summary>
    /// 成员服务实现
    /// </summary>
    /// <param name="db"></param>
    /// <param name="emailProvider"></param>
    public class MsMemberServiceImpl(ISqlSugarClient db, IEmailProvider emailProvider) : SimpleClient<MsMemberEntity>(db), IMsMemberService, ISingleton, IPrivateDependency
    {
        private readonly IEmailProvider EmailService = emailProvider;
        /// <summary>
        /// Supplies the app name placed in the password email subject and body.
        /// </summary>
        private readonly AppSettingsOptions AppInfo = MkApp.GetOptions<AppSettingsOptions>();


        /// <summary>
        /// 创建成员密码
        /// </summary>
        /// <param name="rawPassword"></param>
        /// <returns></returns>
        public static string CreatePassword(string rawPassword)
        {
            // The stored hash is the MD5 of a fixed prefix joined to the raw password.
            // ModifyPassword writes its argument unchanged, so the value it gets must already be
            // in this form.
            return MD5Encryption.Encrypt("<password-salt>" + rawPassword);
        }

        /// <summary>
        /// 初始成员密码
        /// </summary>
        /// <returns></returns>
        public virtual (string password, string encryptedPassword) CreatePassword()
        {
            // The plain 16-character password goes back to the caller and into the email; only its
            // hash is saved.
            var password = ShortIDGen.NextID(new GenerationOptions
            {
                Length = 16,
                UseNumbers = true,
                UseSpecialCharacters = true
            });
            return (password, CreatePassword(password));
        }

        /// <summary>
        /// 通过role列表获取对象不用进行基本的null检查和角色存储的检查。 
        /// </summary>
        /// <param name="roles"></param>
        /// <returns></returns>
        public List<MsMemberEntity> GetMemberByRoleIds(List<long> roles)
        {
            // Only Id is filled on each result, and a member linked to two of the given roles
            // appears twice.
            return Context.Queryable<MsMemberRoleEntity>()
                .Where(mr => roles.Contains(mr.RoleId))
                .Select(mr => new MsMemberEntity
                {
                    Id = mr.MemberId
                })
                .ToList();
        }

        /// <summary>
        /// 发送密码邮件
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        /// <exception cref="Oops"></exception>
        public virtual async Task SendPasswordEmail(string emailAddress, string password)
        {
            var result = await EmailService.Send(new EmailFormData
            {
                Subject = $"[{AppInfo.AppName}] 重置密码",
                TemplateCode = "ResetPassword",
                TemplateParams = new { AppName = AppInfo.AppName, Password = password },
                Content = $"<div>[{AppInfo.AppName}]帮您生成的新密码为:<b>{password}</b></div>",
                Email = emailAddress
            });

            // A failed send throws the provider's message, or a default text when the message is
            // null.
            if (!result.IsSuccess())
            {
                throw Oops.Bah(result.Msg ?? "发送邮件失败");
            }
        }
        /// <summary>
        /// 获取登录成员基础信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public virtual MsMemberEntity? GetBaseMemberInfo(string account)
        {
            // Returns the first member whose account, email or phone equals the input, or null
            // when none matches.
            return this.GetFirst(a => a.Account == account || a.Email == account || a.Phone == account);
        }
        /// <summary>
        /// 获取登录成员可访问的路由
        /// </summary>
        /// <param name="member"></param>
        public virtual List<MsRouteEntity> GetLoginMemberAccessibleRoutes(MsMemberEntity member)
        {
            List<MsRouteEntity>? routes = null;
            if (member.IsSuper == 1)
            {
                routes = this.Context.Queryable<MsRouteEntity>().ToList();
            }
            else
            {
                // Joins routes to the member's roles through the role-route links. A route granted
                // by two of the member's roles comes back twice.
                routes = this.Context.Queryable<MsRouteEntity>()
                .RightJoin<MsRoleRouteEntity>((a, b) => a.Id == b.RouteId)
                .InnerJoin<MsMemberRoleEntity>((a, b, c) => b.RoleId == c.RoleId)
                .Where((a, b, c) => c.MemberId == member.Id)
                .ToList(); //获取用户可访问的路由
            }

            return routes;
        }

        /// <summary>
        /// 获取登录成员可访问的菜单信息
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public virtual List<MsMenuEntity> GetLoginMemberAccessibleMenus(MsMemberEntity member)
        {
            var routes = GetLoginMemberAccessibleRoutes(member);
            var routeIds = routes.Select(route => route.Id.ToString());
            // This order carries into the result, because the final list is filtered from
            // allMenus.
            var allMenus = Context.Queryable<MsMenuEntity>().OrderByDescending(item => item.Sort).OrderByDescending(item => item.CreatedAt).ToList(); //菜单列表

            //获取成员可访问的所有菜单ID
            var accessibleMenus = allMenus.Where(menu => (menu.RouteId != null && routeIds.Contains(menu.RouteId.ToString() ?? "")))
                .SelectMany(menu =>
                {
                    // Collects the menu and then its ancestors by following Pid. For example, C
                    // with Pid B, B with Pid A and A with no Pid gives [C, B, A]. Parents without
                    // their own route stay visible this way.
                    var parentMenus = new List<MsMenuEntity> { menu };

                    MsMenuEntity? FindParentMenu(long? menuId)
                    {
                        return menuId is null ? null : allMenus.FirstOrDefault(menu => menu.Id == menuId);
                    }

                    var parentMenu = FindParentMenu(menu.Pid);

                    // The walk stops at a null Pid or at a Pid that matches no loaded menu.
                    while (parentMenu != null)
                    {
                        //当成员菜单出现时向上查找父ID
                        parentMenus.Add(parentMenu);
                        parentMenu = FindParentMenu(parentMenu.Pid);
                    }


                    return parentMenus;

                })
                .Select(menu => menu.Id);


            // Filtering allMenus, not the collected list, keeps one entry per menu even when
            // several children reach the same parent.
            return allMenus
                    .Where(menu => accessibleMenus.Contains(menu.Id))
                    .Select(item =>
                    {
                        //对应菜单的路由信息
                        var route = routes.Find(r => r.Id == item.RouteId);

                        // The route lookup uses only this member's routes, so a parent menu with
                        // no accessible route falls back to an empty string. These writes change
                        // the loaded entities, not the database.
                        if (string.IsNullOrEmpty(item.IconName))
                        {
                            //当菜单图标为空时
                            //补上
                            item.IconName = route?.IconName ?? "";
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
        /// 获取登录成员权限点
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public virtual List<MsPermissionPointDefEntity> GetLoginMemberPermissionPoints(MsMemberEntity member)
        {
            if (member.IsSuper == 1)
            {
                return Context.Queryable<MsPermissionPointDefEntity>().ToList();
            }

            // Passes false here because super members already returned above.
            var roles = GetMemberRoles(member.Id, member.IsSuper == 1).ToList();
            var roleIds = roles.Select(a => a.Id.ToString()).ToList();


            // Role ids are compared as strings, and a point granted by two roles appears twice.
            return Context.Queryable<MsPermissionPointDefEntity>()
                .RightJoin<MsRolePermissionPointEntity>((a, b) => a.Id == b.PermissionPointDefId)
                .Where((a, b) => roleIds.Contains(b.RoleId.ToString()))
                .ToList();
        }
        #region --------- 重置(初始化)成员密码  --------


        /// <summary>
        /// 重置成员密码
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        /// <exception cref="Oops"></exception>
        public virtual async Task<string> ResetPassword(MsMemberEntity member)
        {
            (string password, string encryptedPassword) = CreatePassword();
            //生成随机密码
            var edit = await this.Context.Updateable<MsMemberEntity>()
                .SetColumns(it => new MsMemberEntity
                {
                    Password = encryptedPassword,
                    PasswordUpdateDatetime = DateTime.Now
                })
                .Where(a => a.Id == member.Id)
                .ExecuteCommandAsync();

            // Zero affected rows means no member with this Id, so the new password is discarded
            // and an error is thrown.
            if (edit > 0)
            {
                //发送邮件
                if (member.Email != null && !string.IsNullOrEmpty(member.Email)
                    && MkApp.GetOptions<MsSettingsOptions>().UseResetPasswordEmail)
                {
                    // The email is not awaited. The password is returned even if sending later
                    // fails, and that failure is not seen by this caller.
                    _ = SendPasswordEmail(member.Email, password);
                }
                return password;
            }
            throw Oops.Bah("重置失败,请联系管理员!");
        }

        /// <summary>
        /// 重置成员密码
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public virtual Task<string> ResetPassword(string account)
        {
            // The lookup matches account, email or phone, as in GetBaseMemberInfo.
            var member = this.GetBaseMemberInfo(account);
            if (member == null)
            {
                throw Oops.Bah("重置失败,当前账号不存在!");
            }
            return this.ResetPassword(member);
        }


        /// <summary>
        /// 重置成员密码
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual Task<string> ResetPassword(long id)
        {
            try
            {
                var member = this.GetFirst(a => a.Id == id);
                if (member == null)
                {
                    throw Oops.Bah("重置失败,当前账号不存在!");
                }
                // The overload is async, so its own failures come through the returned task and
                // not through the catch below.
                return this.ResetPassword(member);
            }
            catch (AppFriendlyException)
            {
                // Catches the not-found error thrown above and any friendly error from GetFirst,
                // and rethrows the same message.
                throw Oops.Bah("重置失败,当前账号不存在!");
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="member"></param>
        /// <param name="password"></param>
        public virtual void ModifyPassword(MsMemberEntity member, string password)
        {
            // The update matches only while the stored hash still equals member.Password. A member
            // object holding an outdated password hash changes nothing and throws.
            var edit = this.Context.Updateable<MsMemberEntity>()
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
        /// 成员角色
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="isSuper"></param>
        /// <returns></returns>
        public virtual List<MsRoleEntity> GetMemberRoles(long memberId, bool isSuper)
        {
            if (isSuper)
            {
                return this.Context.Queryable<MsRoleEntity>().ToList();
            }

            // The Where on memberRole.MemberId keeps only roles linked to this member, so the left
            // join yields no unlinked roles.
            return this.Context
                .Queryable<MsRoleEntity>()
                .LeftJoin<MsMemberRoleEntity>((role, memberRole) => role.Id == memberRole.RoleId)
                .Where((role, memberRole) => memberRole.MemberId == memberId)
                .ToList();

        }
    }
}
