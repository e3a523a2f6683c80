/*
 * Checks the request log, the two clean-up jobs and the service calls other modules make, partly
 * over HTTP and partly by calling services directly. Request opens a DI scope and installs a
 * DefaultHttpContext, optionally with an account's NameIdentifier claim, on the shared
 * IHttpContextAccessor, so services see a current request and user. RunJob resolves a job from the
 * root provider and runs it once with its type name as job id. Because the accessor is shared,
 * each test that calls services installs its own context before it does.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using BelraNo.FriendlyException;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Vos;
using BelraNo.Ms.Exceptions;
using BelraNo.Ms.Jobs;
using BelraNo.Ms.Services;
using BelraNo.Schedule;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests;

/// <summary>Jobs 14 (writing), 23 and 24: the request log, the clean-up jobs and the calls other modules make.</summary>
[Collection("app")]
public class ServiceTests(AppFactory app)
{
    /// <summary>Makes this flow a request of the given account, as the calls of other modules run.</summary>
    private IServiceScope Request(long? accountId = null)
    {
        var scope = app.Services.CreateScope();
        var context = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        // Giving the identity the authentication type "test" makes it authenticated, with the
        // account id as its NameIdentifier.
        if (accountId != null) context.User = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, accountId.ToString()!)], "test"));
        // Later reads of the current request, such as the response cookies in the verify-code
        // test, come from this context until the next call replaces it.
        app.Services.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
        return scope;
    }

    private Task RunJob<TJob>() where TJob : IJob =>
        app.Services.GetRequiredService<TJob>().ExecuteAsync(new JobExecutingContext { JobId = typeof(TJob).Name }, CancellationToken.None);

    [Fact]
    public async Task Each_request_writes_a_log_row_and_failures_are_errors()
    {
        var (client, account) = await app.SignedIn();
        var clientId = client.DefaultRequestHeaders.GetValues("X-Client-Id").Single();
        // One successful call, one failing status change and one receiver lookup with no type.
        await client.GetAsync("dv/todo/meta?x=1");
        await client.PostAsJsonAsync("dv/todo/modify/status", new { id = 999999, status = 1 });
        await client.PostAsJsonAsync("dv/message/receiver/data", new { });

        // Filtering by this client's id and account name keeps rows written by other tests out.
        var rows = app.Db.Queryable<RequestLog>().Where(r => r.ClientId == clientId && r.UserName == account.Account).ToList();
        var ok = rows.Single(r => r.RequestUrl == "/dv/todo/meta?x=1");
        Assert.Equal(("127.0.0.1", "GET", 0), (ok.IpAddress, ok.HttpMethod, ok.IsError));
        Assert.False(string.IsNullOrEmpty(ok.TraceId));
        // Both failing calls are logged with IsError 1.
        Assert.Equal(1, rows.Single(r => r.RequestUrl == "/dv/todo/modify/status").IsError);
        Assert.Equal(1, rows.Single(r => r.RequestUrl == "/dv/message/receiver/data").IsError);
        // A request made without a signed-in user is logged with the user name "anonymous".
        Assert.Contains(app.Db.Queryable<RequestLog>().Where(r => r.RequestUrl == "/app/captcha/rotation/image?scene=Login").ToList(), r => r.UserName == "anonymous");
    }

    [Fact]
    public async Task The_log_clear_job_deletes_rows_older_than_their_days()
    {
        // Rows 31 days old are past the job's limit and rows 29 days old are within it.
        var old = DateTime.Now.Date.AddDays(-31);
        var kept = DateTime.Now.Date.AddDays(-29);
        var marker = AppFactory.NewName("job");
        app.Seed(new RequestLog { ClientId = marker, CreatedAt = old });
        app.Seed(new RequestLog { ClientId = marker, CreatedAt = kept });
        app.Seed(new OperateLog { Desc = marker, CreatedAt = old });
        app.Seed(new LoginRecord { Account = marker, CreatedAt = old });

        await RunJob<MsAppLogClearJob>();
        // Only the 29-day request log row survives; the old operate log and login record rows are
        // gone as well.
        Assert.Equal([kept], app.Db.Queryable<RequestLog>().Where(r => r.ClientId == marker).ToList().Select(r => r.CreatedAt));
        Assert.Null(app.Db.Queryable<OperateLog>().Where(r => r.Desc == marker).First());
        Assert.Null(app.Db.Queryable<LoginRecord>().Where(r => r.Account == marker).First());
    }

    [Fact]
    public async Task The_message_clear_job_deletes_only_old_read_rows()
    {
        var memberId = app.SeedAccount().Id;
        long Row(int isRead, int daysAgo)
        {
            var id = app.Seed(new MsMemberMessageEntity { MemberId = memberId, MessageId = daysAgo });
            // IsRead and UpdatedAt are set in a separate update after the insert, so the job sees
            // the backdated UpdatedAt.
            app.Db.Updateable<MsMemberMessageEntity>().SetColumns(m => new MsMemberMessageEntity { IsRead = isRead, UpdatedAt = DateTime.Now.Date.AddDays(-daysAgo) })
                .Where(m => m.Id == id).ExecuteCommand();
            return id;
        }
        // Only a read row 31 days old should go; an unread row of the same age and a read row 29
        // days old stay.
        Row(1, 31);
        long[] kept = [Row(0, 31), Row(1, 29)];

        await RunJob<MsMessageClearJob>();
        using var request = Request(memberId);
        // Every row the query returns is compared with the two kept ids, so this check expects the
        // query, run inside memberId's request, to yield only that member's rows.
        Assert.Equal(kept, app.Db.Queryable<MsMemberMessageEntity>().ToList().Select(m => m.Id));
    }

    [Fact]
    public void Verify_code_login_counts_a_wrong_code_and_signs_in_once_with_the_right_one()
    {
        var account = app.SeedAccount();
        using var request = Request();
        var service = request.ServiceProvider.GetRequiredService<IMsAppService>();
        // Stores the code for the account, and the following line reads it back.
        service.SetLoginVerifyCode(account.Account, "123456", 5);
        Assert.Equal("123456", service.GetLoginVerifyCode(account.Account));

        // A wrong code throws and raises the account's ErrorCount to 1.
        Assert.Throws<LoginFailException>(() => service.VerifyCodeLogin(account.Account, "654321"));
        Assert.Equal(1, app.Db.Queryable<MsAccount>().Where(a => a.Id == account.Id).First()!.ErrorCount);
        Assert.Equal(account.Account, service.VerifyCodeLogin(account.Account, "123456").Account);
        // The right code signs in once; using it again fails, so a code works only one time.
        Assert.Throws<LoginFailException>(() => service.VerifyCodeLogin(account.Account, "123456"));
        // Sign-in writes the auth cookie to the response of the context installed by Request.
        Assert.Contains(".AspNetCore.Cookies", app.Services.GetRequiredService<IHttpContextAccessor>().HttpContext!.Response.Headers.SetCookie.ToString());
    }

    [Fact]
    public void Operate_logs_and_non_role_member_pages_serve_other_modules()
    {
        var creator = app.SeedAccount();
        using var request = Request(creator.Id);
        var desc = AppFactory.NewName("op");
        request.ServiceProvider.GetRequiredService<IMsAppService>().WriteOperateLog(desc, "content", creator.Id.ToString());
        // The log's creator is the account whose claim Request installed.
        Assert.Equal(creator.Id, app.Db.Queryable<OperateLog>().Where(o => o.Desc == desc).First()!.Creator);

        var roleId = app.Seed(new MsRoleEntity { Name = AppFactory.NewName("role") });
        var inRole = app.Seed(new MsMemberEntity { Account = AppFactory.NewName() });
        app.Seed(new MsMemberRoleEntity { MemberId = inRole, RoleId = roleId });
        var (page, total) = request.ServiceProvider.GetRequiredService<IMsMemberRoleService>()
            .NonRoleMemberPageList(new NonRoleMemberPageListVo { RoleId = roleId.ToString(), PageNum = 1, PageRecCount = 1000 });
        var all = app.Db.Queryable<MsMemberEntity>().ToList();
        Assert.Equal(all.Count - 1, total);
        Assert.Equal(all.Select(m => m.Id).Where(id => id != inRole), page.Select(m => m.Id));
    }

    [Fact]
    public async Task Reset_password_by_account_refuses_an_unknown_one()
    {
        var account = app.SeedAccount();
        var memberAccount = AppFactory.NewName();
        app.Seed(new MsMemberEntity { Account = memberAccount });
        using var request = Request();
        var accounts = request.ServiceProvider.GetRequiredService<IMsAccountService>();
        var members = request.ServiceProvider.GetRequiredService<IMsMemberService>();

        var password = await accounts.ResetPassword(account.Account);
        // ResetPassword returns the new plain password, and the stored password equals its hash.
        Assert.Equal(AppFactory.Hash(password), app.Db.Queryable<MsAccount>().Where(a => a.Id == account.Id).First()!.Password);
        Assert.Equal(AppFactory.Hash(await members.ResetPassword(memberAccount)), app.Db.Queryable<MsMemberEntity>().Where(m => m.Account == memberAccount).First()!.Password);
        // An unknown account throws AppFriendlyException in both services.
        await Assert.ThrowsAsync<AppFriendlyException>(() => accounts.ResetPassword("nobody-here"));
        await Assert.ThrowsAsync<AppFriendlyException>(() => members.ResetPassword("nobody-here"));
    }
}
