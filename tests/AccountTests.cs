/*
 * Exercises sign-in, IP access rules, the login-info payload, password changes and the ms-account
 * dataview against the host that AppFactory starts. Every class in the "app" collection shares
 * that one factory and its store, so each test seeds its own rows under fresh random names and
 * then checks both the JSON envelope and the stored rows through app.Db. A sign-in always goes
 * through app.Login, which fetches a new Login captcha first and then posts, so a test can repeat
 * attempts on one client.
 */
using System.Net;
using System.Net.Http.Json;
using BelraNo.Authorization;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;

namespace BackEnd.Tests;

/// <summary>Jobs 1, 3, 4, 8 and 22: sign-in rules, IP access control, login info, passwords, accounts.</summary>
[Collection("app")]
public class AccountTests(AppFactory app)
{
    /// <summary>
    /// ToList runs the query before the projection, so Select picks Status in memory. The statuses
    /// come back in the order the store returns them, and the assertions compare that order with
    /// the order of the attempts.
    /// </summary>
    private List<MsLoginStatusEnum> LoginRecords(string account) =>
        app.Db.Queryable<LoginRecord>().Where(r => r.Account == account).ToList().Select(r => r.Status).ToList();

    [Fact]
    public async Task Login_errors_lock_the_account_past_the_allowed_count()
    {
        // Each of the first five wrong passwords gets the plain failure message. This fixes the
        // threshold the test pins: five failures are allowed, and the lock only shows on the sixth
        // attempt.
        var account = app.SeedAccount();
        var client = app.NewClient();
        for (var i = 0; i < 5; i++)
        {
            Assert.Equal("登录失败！", (await (await app.Login(client, account.Account, "wrong-password")).Body()).GetProperty("msg").GetString());
        }
        // The sixth wrong attempt answers with the lock message. Its data carries isLock as the
        // number 1 and unlockDuration as the string "30", which is why GetString is used for it.
        var locked = await (await app.Login(client, account.Account, "wrong-password")).Body();
        Assert.Equal("登录异常,该账号已锁定!", locked.GetProperty("msg").GetString());
        Assert.Equal(1, locked.GetProperty("data").GetProperty("isLock").GetInt32());
        Assert.Equal("30", locked.GetProperty("data").GetProperty("unlockDuration").GetString());

        // Once the account is locked, even the right password is refused with code 400. The client
        // therefore holds no session, and get-login-info answers 401 rather than an error
        // envelope.
        Assert.Equal(400, await (await app.Login(client, account.Account)).Code());
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("app/get-login-info")).StatusCode);
        Assert.Equal(YesOrNoEnum.Y, app.Db.Queryable<MsAccount>().Where(a => a.Id == account.Id).First()!.IsLock);
        // Seven attempts leave seven records: five FAIL, then LOCK for both the sixth (wrong)
        // attempt and the seventh (right) one.
        Assert.Equal([.. Enumerable.Repeat(MsLoginStatusEnum.FAIL, 5), MsLoginStatusEnum.LOCK, MsLoginStatusEnum.LOCK], LoginRecords(account.Account));
    }

    [Fact]
    public async Task A_successful_login_clears_the_error_count()
    {
        var account = app.SeedAccount();
        var client = app.NewClient();
        // One wrong password raises ErrorCount from the seeded state to 1. The next successful
        // login puts it back to 0, and both attempts are logged in order.
        await app.Login(client, account.Account, "wrong-password");
        Assert.Equal(1, app.Db.Queryable<MsAccount>().Where(a => a.Id == account.Id).First()!.ErrorCount);

        Assert.Equal(200, await (await app.Login(client, account.Account)).Code());
        Assert.Equal(0, app.Db.Queryable<MsAccount>().Where(a => a.Id == account.Id).First()!.ErrorCount);
        Assert.Equal([MsLoginStatusEnum.FAIL, MsLoginStatusEnum.SUCCESS], LoginRecords(account.Account));
    }

    [Fact]
    public async Task Denied_and_unlisted_addresses_are_refused()
    {
        var account = app.SeedAccount();
        // The ACCESS entry is refused even on the captcha endpoint, a request that is not a login.
        // The LOGIN entry is checked on app/login.
        app.Seed(new DenyAccessIpList { IpAddress = "10.9.0.1", Type = MsSecurityTypeEnum.ACCESS });
        app.Seed(new DenyAccessIpList { IpAddress = "10.9.0.2", Type = MsSecurityTypeEnum.LOGIN });
        try
        {
            var denied = await app.NewClient("10.9.0.1").GetAsync("app/captcha/rotation/image?scene=Login");
            Assert.Equal(403, await denied.Code());
            Assert.Equal(403, await (await app.Login(app.NewClient("10.9.0.2"), account.Account)).Code());

            // Once any LOGIN whitelist row exists, an address not on the list is refused. That
            // includes NewClient's default 127.0.0.1. Only the listed address gets code 200.
            app.Seed(new AccessIpWhitelist { IpAddress = "10.9.0.3", Type = MsSecurityTypeEnum.LOGIN });
            Assert.Equal(403, await (await app.Login(app.NewClient(), account.Account)).Code());
            Assert.Equal(200, await (await app.Login(app.NewClient("10.9.0.3"), account.Account)).Code());
        }
        finally
        {
            app.Db.Deleteable<DenyAccessIpList>().Where(d => d.IpAddress.StartsWith("10.9.")).ExecuteCommand();
            app.Db.Deleteable<AccessIpWhitelist>().Where(w => w.IpAddress!.StartsWith("10.9.")).ExecuteCommand();
        }
    }

    [Fact]
    public async Task Login_info_lists_what_the_account_roles_grant()
    {
        // The role grants one route and one of the two permission points. The second route and the
        // Delete point exist but are not granted, so they must not appear in the USER account's
        // info.
        var roleId = app.Seed(new MsRole { Name = AppFactory.NewName("role") });
        var routeId = app.Seed(new MsRoute { Name = AppFactory.NewName("r"), Title = AppFactory.NewName("Route"), Icon = "mdi-route", Route = "/r" });
        var otherRouteId = app.Seed(new MsRoute { Name = AppFactory.NewName("r"), Title = AppFactory.NewName("Other"), Route = "/o" });
        var parentId = app.Seed(new MsMenu { Title = "Parent", Icon = "mdi-parent" });
        // This child menu has an empty title and icon. The assertions below expect the granted
        // route's icon and title in their place. The parent has no route of its own but is still
        // listed alongside its child.
        var menuId = app.Seed(new MsMenu { Pid = parentId, RouteId = routeId, Title = "", Icon = "" });
        app.Seed(new MsMenu { RouteId = otherRouteId, Title = "Other" });
        var pointId = app.Seed(new Permission { MenuId = menuId, Key = AppFactory.NewName("k"), Name = "Add" });
        app.Seed(new Permission { MenuId = menuId, Key = AppFactory.NewName("k"), Name = "Delete" });
        app.Seed(new MsRoleRoute { RoleId = roleId, RouteId = routeId });
        app.Seed(new MsRolePermission { RoleId = roleId, PermissionPointDefId = pointId });
        var (client, account) = await app.SignedIn(AccountIdentityEnum.USER);
        // The role link is added after sign-in and still shows in get-login-info, so the grants
        // are read per request rather than fixed at login.
        app.Seed(new MsAccountRole { AccountId = account.Id, RoleId = roleId });

        var info = await client.GetData("app/get-login-info");
        Assert.Equal(account.Account, info.GetProperty("member").GetProperty("account").GetString());
        Assert.Equal([roleId], info.GetProperty("roles").EnumerateArray().Select(r => r.GetProperty("id").GetInt64()));
        Assert.Equal([routeId], info.GetProperty("routes").EnumerateArray().Select(r => r.GetProperty("id").GetInt64()));
        var menus = info.GetProperty("menus").EnumerateArray().ToDictionary(m => m.GetProperty("id").GetInt64());
        Assert.Equal([parentId, menuId], menus.Keys.Order());
        Assert.Equal("mdi-route", menus[menuId].GetProperty("icon").GetString());
        Assert.StartsWith("Route", menus[menuId].GetProperty("title").GetString());
        var point = Assert.Single(info.GetProperty("permissionPoints").EnumerateArray());
        Assert.StartsWith("k", point.GetProperty("actionCode").GetString());
        Assert.Equal("Add", point.GetProperty("actionName").GetString());

        // A Tenant account needs no role: it sees the ungranted route, and it gets as many
        // permission points as the store holds.
        var (superClient, _) = await app.SignedIn(AccountIdentityEnum.Tenant);
        var all = await superClient.GetData("app/get-login-info");
        Assert.Contains(all.GetProperty("routes").EnumerateArray(), r => r.GetProperty("id").GetInt64() == otherRouteId);
        // The count covers every Permission row in the shared store, including rows seeded by
        // other tests, so it is read at assertion time.
        Assert.Equal(app.Db.Queryable<Permission>().ToList().Count, all.GetProperty("permissionPoints").GetArrayLength());
    }

    [Fact]
    public async Task Changing_the_password_needs_the_current_one()
    {
        var (client, account) = await app.SignedIn();
        // The same vCode serves both posts. The second post still succeeds after the first one is
        // refused.
        var vCode = await app.Captcha(client, "ModifyPassword");
        // Both password fields carry the salted hash, the same form Login posts and the store
        // keeps.
        var wrong = await client.PostAsJsonAsync($"app/modify-password?vCode={vCode}",
            new { password = AppFactory.Hash("not-the-password"), newPassword = AppFactory.Hash("new-password") });
        Assert.Equal("密码修改失败,请联系管理员!", (await wrong.Body()).GetProperty("msg").GetString());

        await client.PostData($"app/modify-password?vCode={vCode}",
            new { password = AppFactory.Hash(AppFactory.Password), newPassword = AppFactory.Hash("new-password") });
        // A new client, with no session, signs in with the new plain password, which proves the
        // stored hash was replaced.
        Assert.Equal(200, await (await app.Login(app.NewClient(), account.Account, "new-password")).Code());
    }

    [Fact]
    public async Task Account_list_leaves_out_accounts_with_an_excluded_role()
    {
        var (client, _) = await app.SignedIn();
        var roleId = app.Seed(new MsRole { Name = AppFactory.NewName("role") });
        var withRole = app.SeedAccount();
        var without = app.SeedAccount();
        app.Seed(new MsAccountRole { AccountId = withRole.Id, RoleId = roleId });

        // The "in" condition limits the list to the two seeded accounts. excludeRoleIds then drops
        // the account linked to roleId, and totalRecCount counts the rows after that exclusion: 1,
        // not 2.
        var response = await client.PostAsJsonAsync("dv/ms-account/list", new
        {
            conditions = new[] { new { field = "Account", op = "in", value = $"{withRole.Account},{without.Account}" } },
            excludeRoleIds = new[] { roleId },
        });
        var body = await response.Body();
        Assert.Equal([without.Account], body.GetProperty("data").EnumerateArray().Select(a => a.GetProperty("account").GetString()));
        Assert.Equal(1, body.GetProperty("totalRecCount").GetInt32());
    }

    [Fact]
    public async Task Approving_an_application_sets_a_mailed_password_and_the_roles()
    {
        var (client, _) = await app.SignedIn();
        var roleId = app.Seed(new MsRole { Name = AppFactory.NewName("role") });
        var email = AppFactory.NewName() + "@example.com";
        var pending = new MsAccount { Account = AppFactory.NewName(), Email = email, Valid = YesOrNoEnum.N };
        pending.Id = app.Seed(pending);

        // Approval with approveResult "1" returns the generated plain password as data. The store
        // keeps Hash(password), the role link is added, a mail goes to the account's address, and
        // the account can sign in.
        var password = (await client.PostData("dv/ms-account/active", new { id = pending.Id.ToString(), approveResult = "1", roles = new[] { new { id = roleId } } })).GetString()!;
        var stored = app.Db.Queryable<MsAccount>().Where(a => a.Id == pending.Id).First()!;
        Assert.Equal(YesOrNoEnum.Y, stored.Valid);
        Assert.Equal(AppFactory.Hash(password), stored.Password);
        Assert.Single(app.Db.Queryable<MsAccountRole>().Where(r => r.AccountId == pending.Id && r.RoleId == roleId).ToList());
        Assert.True(await Mailed(email));
        Assert.Equal(200, await (await app.Login(app.NewClient(), pending.Account, password)).Code());

        // This account starts Valid = Y. Rejecting it with approveResult "0" returns an empty
        // string, and afterwards Valid is N, the memo is stored and Password stays null.
        var rejected = new MsAccount { Account = AppFactory.NewName(), Valid = YesOrNoEnum.Y };
        rejected.Id = app.Seed(rejected);
        Assert.Equal("", (await client.PostData("dv/ms-account/active", new { id = rejected.Id.ToString(), approveResult = "0", memo = "no" })).GetString());
        stored = app.Db.Queryable<MsAccount>().Where(a => a.Id == rejected.Id).First()!;
        Assert.Equal((YesOrNoEnum.N, "no", null), (stored.Valid, stored.Memo, stored.Password));
    }

    [Fact]
    public async Task Resetting_a_password_replaces_it_and_refuses_an_unknown_id()
    {
        var (client, _) = await app.SignedIn();
        var account = app.SeedAccount();
        // A reset returns the new plain password, and the store keeps its hash. For an id with no
        // account, the envelope carries the not-found message instead.
        var password = (await client.PostData($"dv/ms-account/reset-password/{account.Id}", new { })).GetString()!;
        Assert.Equal(AppFactory.Hash(password), app.Db.Queryable<MsAccount>().Where(a => a.Id == account.Id).First()!.Password);
        Assert.Equal("重置失败,当前账号不存在!", (await (await client.PostAsync("dv/ms-account/reset-password/999999", null)).Body()).GetProperty("msg").GetString());
    }

    /// <summary>Whether a mail to the address lies in the pickup folder (mails are sent in the background).</summary>
    private async Task<bool> Mailed(string email)
    {
        // Mails are written in the background, so this polls up to 50 times, 100 ms apart (about
        // five seconds). The folder may not exist until the first mail arrives. The method returns
        // false only if no .eml file in it mentions the address.
        for (var i = 0; i < 50; i++)
        {
            var folder = Path.Combine(app.Folder, "mails");
            if (Directory.Exists(folder) && Directory.GetFiles(folder, "*.eml").Any(f => File.ReadAllText(f).Contains(email))) return true;
            await Task.Delay(100);
        }
        return false;
    }
}
