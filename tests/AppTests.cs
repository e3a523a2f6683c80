/*
 * Covers the public app endpoints: sign-in and sign-out, refused sign-ins, account applications
 * and captcha verification. Each test uses a new client, so its captcha codes and session are its
 * own. A session is judged by whether app/get-login-info answers 401 or 200.
 */
using System.Net;
using System.Net.Http.Json;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;

namespace BackEnd.Tests;

/// <summary>Jobs 1, 2, 5 and 6: sign in and out, account application, captcha.</summary>
[Collection("app")]
public class AppTests(AppFactory app)
{
    [Fact]
    public async Task Sign_in_gives_the_session_and_sign_out_ends_it()
    {
        var account = app.SeedAccount();
        var client = app.NewClient();
        // Before login the session check is a plain HTTP 401, not a code inside a JSON envelope.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("app/get-login-info")).StatusCode);

        // The login data carries the account name, and the client's session is then accepted by
        // get-login-info.
        var data = await (await app.Login(client, account.Account)).Data();
        Assert.Equal(account.Account, data.GetProperty("account").GetString());
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("app/get-login-info")).StatusCode);

        // After logout the same client gets 401 again, so the session held by that client is
        // ended.
        await client.GetAsync("app/logout");
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("app/get-login-info")).StatusCode);
    }

    [Fact]
    public async Task Sign_in_is_refused_for_a_wrong_password_or_captcha_or_a_disabled_or_deleted_account()
    {
        var account = app.SeedAccount();
        var client = app.NewClient();

        var wrongPassword = await app.Login(client, account.Account, "another-password");
        Assert.Equal(HttpStatusCode.BadRequest, wrongPassword.StatusCode);
        Assert.Equal("登录失败！", (await wrongPassword.Body()).GetProperty("msg").GetString());
        // Two hidden cases are tried: an account that is not valid and not deleted, and one that
        // is valid but deleted. Both get the same refusal message.
        foreach (var (valid, deleted) in new[] { (YesOrNoEnum.N, YesOrNoEnum.N), (YesOrNoEnum.Y, YesOrNoEnum.Y) })
        {
            var hidden = new MsAccount { Account = AppFactory.NewName(), Password = AppFactory.Hash(AppFactory.Password), PasswordUpdateDatetime = DateTime.Now, Valid = valid, IsDelete = deleted };
            app.Seed(hidden);
            Assert.Equal("登陆失败！", (await (await app.Login(client, hidden.Account)).Body()).GetProperty("msg").GetString());
        }

        // A login with no vCode at all is refused with code 400.
        var noCode = await client.PostAsJsonAsync("app/login", new { account = account.Account, password = AppFactory.Hash(AppFactory.Password) });
        Assert.Equal(400, await noCode.Code());

        // A captcha is issued first, so the "0000" post tests a wrong code rather than a missing
        // one. Even after a refusal no session exists.
        await app.Captcha(client, "Login");
        var wrongCode = await client.PostAsJsonAsync("app/login", new { account = account.Account, password = AppFactory.Hash(AppFactory.Password), vCode = "0000" });
        Assert.Equal("验证码错误！", (await wrongCode.Body()).GetProperty("msg").GetString());
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("app/get-login-info")).StatusCode);
    }

    [Fact]
    public async Task Applying_stores_a_pending_account_and_refuses_an_invalid_email()
    {
        var client = app.NewClient();
        var name = AppFactory.NewName();

        // An address without proper email form is refused with HTTP 400, and the msg names the
        // email format.
        var invalid = await client.PostAsJsonAsync("app/account-apply", new { account = name, email = "not-an-email", name = "Bob", vCode = await app.Captcha(client, "AccountApply") });
        Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
        Assert.Contains("邮件地址格式有误", (await invalid.Body()).GetProperty("msg").GetString());

        // A valid application stores the account as pending (Valid = N). Approval through the
        // ms-account dataview is what later turns it valid.
        await client.PostAsJsonAsync("app/account-apply", new { account = name, email = name + "@example.com", name = "Bob", vCode = await app.Captcha(client, "AccountApply") });
        var stored = app.Db.Queryable<MsAccount>().Where(a => a.Account == name).First();
        Assert.NotNull(stored);
        Assert.Equal(YesOrNoEnum.N, stored.Valid);
    }

    [Fact]
    public async Task Captcha_gives_an_image_and_verifies_only_its_code()
    {
        var client = app.NewClient();
        // The image endpoint answers with PNG content and stores the code in the cache, where
        // app.Captcha reads it.
        var image = await client.GetAsync("app/captcha/rotation/image?scene=Custom");
        Assert.Equal("image/png", image.Content.Headers.ContentType?.MediaType);
        var code = await app.Captcha(client, "Custom");

        // The code with an extra character appended is refused, while a lower-cased copy of it is
        // accepted.
        Assert.Equal(400, await (await client.PostAsJsonAsync("app/captcha/verify", new { scene = "Custom", vcValue = code + "x" })).Code());
        Assert.Equal(200, await (await client.PostAsJsonAsync("app/captcha/verify", new { scene = "Custom", vcValue = code.ToLowerInvariant() })).Code());
    }
}
