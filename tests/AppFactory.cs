/*
 * Starts the host in-process for the tests, with uploads and mails sent to a fresh temporary
 * folder. A startup filter lets each request pick its remote address from a header. Tests read the
 * store through Db, add rows with Seed or SeedAccount, build clients with NewClient and sign in
 * through Login. Login first asks for a captcha, then reads its code from the host's distributed
 * cache under a key built from the scene and the client's X-Client-Id. The ResultExtensions
 * helpers unpack the code/msg/data envelope that the responses share.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using BelraNo.Authorization;
using BelraNo.DataEncryption;
using BelraNo.Ms.Data.Entitys;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace BackEnd.Tests;

/// <summary>
/// As an xUnit collection fixture, one AppFactory is created for all classes marked
/// [Collection("app")]. They share one host and store, and the collection's tests do not run in
/// parallel with each other.
/// </summary>
[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFactory>;

/// <summary>The example host with its store in memory; uploads and mails go to a temporary folder.</summary>
public class AppFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// This is the plain password of every seeded account and the default for Login. Hash turns it
    /// into both the stored value and the posted value.
    /// </summary>
    public const string Password = "secret-password";

    /// <summary>
    /// The folder is created once per factory, under a unique temporary name that starts with
    /// "backend-tests-".
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("backend-tests-").FullName;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("MkApp:DataFile", "");
        builder.UseSetting("MkApp:UploadFolder", Path.Combine(Folder, "uploads"));
        builder.UseSetting("MkApp:MailPickupFolder", Path.Combine(Folder, "mails"));
        // The filter is registered as an IStartupFilter, so its middleware is placed ahead of the
        // application's own pipeline. The remote address is therefore set before any IP rule sees
        // the request.
        builder.ConfigureServices(services => services.AddTransient<IStartupFilter, RemoteIpStartupFilter>());
    }

    public ISqlSugarClient Db => Services.GetRequiredService<ISqlSugarClient>();

    /// <summary>The stored password, which is also what a client posts.</summary>
    public static string Hash(string plain) => MD5Encryption.Encrypt("<password-salt>" + plain);

    /// <summary>
    /// Builds the prefix plus the first 10 hex digits of a new GUID. For example, "u" gives an
    /// 11-character name, unique enough that tests sharing the store don't clash.
    /// </summary>
    public static string NewName(string prefix = "u") => prefix + Guid.NewGuid().ToString("N")[..10];

    public MsAccount SeedAccount(AccountIdentityEnum identity = AccountIdentityEnum.USER, string? email = null)
    {
        var account = new MsAccount { Account = NewName(), Email = email, Password = Hash(Password), Identity = identity, PasswordUpdateDatetime = DateTime.Now };
        // AutoExecuteReturnRecId returns the new row's id. Writing it back lets callers use
        // account.Id for queries and links.
        account.Id = Db.Insertable(account).AutoExecuteReturnRecId();
        return account;
    }

    public long Seed<T>(T row) where T : class, new() => Db.Insertable(row).AutoExecuteReturnRecId();

    /// <summary>A client with its own X-Client-Id, and the given remote address (127.0.0.1 by default).</summary>
    public HttpClient NewClient(string? ip = null)
    {
        var client = CreateClient();
        // The captcha cache key includes this id, so every client gets its own captcha codes.
        client.DefaultRequestHeaders.Add("X-Client-Id", Guid.NewGuid().ToString("N"));
        // With no ip, the header is left off and the filter uses 127.0.0.1.
        if (ip != null) client.DefaultRequestHeaders.Add(RemoteIpStartupFilter.Header, ip);
        return client;
    }

    /// <summary>Asks the host for a captcha image and reads its code from the cache.</summary>
    public async Task<string> Captcha(HttpClient client, string scene)
    {
        (await client.GetAsync($"app/captcha/rotation/image?scene={scene}")).EnsureSuccessStatusCode();
        // Single() requires exactly one X-Client-Id header, which NewClient adds.
        var clientId = client.DefaultRequestHeaders.GetValues("X-Client-Id").Single();
        return (await Services.GetRequiredService<IDistributedCache>().GetStringAsync($"captcha:{scene}:{clientId}"))!;
    }

    /// <summary>
    /// A fresh Login captcha is fetched on every call, so repeated logins on one client each send a
    /// current code.
    /// </summary>
    public async Task<HttpResponseMessage> Login(HttpClient client, string account, string password = Password) =>
        await client.PostAsJsonAsync("app/login", new { account, password = Hash(password), vCode = await Captcha(client, "Login") });

    /// <summary>A client signed in through app/login as a new account.</summary>
    public async Task<(HttpClient Client, MsAccount Account)> SignedIn(AccountIdentityEnum identity = AccountIdentityEnum.Tenant, string? ip = null)
    {
        var account = SeedAccount(identity);
        var client = NewClient(ip);
        // The sign-in is asserted here, so a refused login fails the calling test at once.
        Assert.Equal(200, await (await Login(client, account.Account)).Code());
        return (client, account);
    }
}

/// <summary>Sets the request's remote address from a test header.</summary>
public class RemoteIpStartupFilter : IStartupFilter
{
    public const string Header = "X-Test-Remote-Ip";

    /// <summary>
    /// Adds its middleware first and only then calls next(app), so the application's middleware
    /// comes after it.
    /// </summary>
    public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
    {
        app.Use((context, nextMiddleware) =>
        {
            // The header value goes through IPAddress.Parse, so a malformed address throws.
            // Without the header, the request appears to come from 127.0.0.1.
            context.Connection.RemoteIpAddress = IPAddress.Parse(context.Request.Headers.TryGetValue(Header, out var ip) ? ip.ToString() : "127.0.0.1");
            return nextMiddleware(context);
        });
        next(app);
    };
}

public static class ResultExtensions
{
    public static async Task<JsonElement> Body(this HttpResponseMessage response) => await response.Content.ReadFromJsonAsync<JsonElement>();

    /// <summary>The RESTfulResult's code.</summary>
    public static async Task<int> Code(this HttpResponseMessage response) => (await response.Body()).GetProperty("code").GetInt32();

    /// <summary>The RESTfulResult's data, after checking its code is 200.</summary>
    public static async Task<JsonElement> Data(this HttpResponseMessage response)
    {
        var body = await response.Body();
        // On a code other than 200, the whole body becomes the assertion message, so the host's
        // msg shows in the failure.
        Assert.True(body.GetProperty("code").GetInt32() == 200, body.ToString());
        return body.GetProperty("data");
    }

    public static async Task<JsonElement> PostData(this HttpClient client, string url, object body) => await (await client.PostAsJsonAsync(url, body)).Data();

    public static async Task<JsonElement> GetData(this HttpClient client, string url) => await (await client.GetAsync(url)).Data();
}
