// Stand-in for the BelraNo framework (not served by any registry here): sign-in over ASP.NET Core's
// cookie authentication.
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;

namespace BelraNo.Authorization;

public enum AccountIdentityEnum
{
    USER = 1,
    Tenant,
    User,
}

public interface IAccountIdentity
{
    long Id { get; set; }
    string[] RoleNames { get; set; }
}

public interface IAuthenticationServiceProvider
{
    void SignIn(IAccountIdentity identity);
    Task Logout(AuthenticationProperties? properties);
    long? GetAuthUserId();
    Task<long?> GetAuthUserIdAsync();
    Task<T?> GetAuthUser<T>() where T : class;
}

/// <summary>The cookie holds the id (the hub's user id too), the role names and the whole identity.</summary>
public abstract class AbsAuthenticationServiceProvider(IHttpContextAccessor httpContextAccessor) : IAuthenticationServiceProvider
{
    private const string IdentityClaim = "mk:identity";

    protected HttpContext HttpContext => httpContextAccessor.HttpContext ?? throw new InvalidOperationException("No request.");

    public virtual void SignIn(IAccountIdentity identity)
    {
        List<Claim> claims =
        [
            new(ClaimTypes.NameIdentifier, identity.Id.ToString()),
            new(IdentityClaim, JsonSerializer.Serialize(identity, identity.GetType())),
            .. identity.RoleNames.Select(role => new Claim(ClaimTypes.Role, role)),
        ];
        var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme));
        HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal).GetAwaiter().GetResult();
    }

    public virtual Task Logout(AuthenticationProperties? properties) =>
        HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme, properties);

    public virtual long? GetAuthUserId() =>
        long.TryParse(httpContextAccessor.HttpContext?.User.FindFirstValue(ClaimTypes.NameIdentifier), out var id) ? id : null;

    public virtual Task<long?> GetAuthUserIdAsync() => Task.FromResult(GetAuthUserId());

    public virtual Task<T?> GetAuthUser<T>() where T : class =>
        Task.FromResult(httpContextAccessor.HttpContext?.User.FindFirstValue(IdentityClaim) is { } json ? JsonSerializer.Deserialize<T>(json) : null);
}

/// <summary>A marker: this stand-in checks no request signatures.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class NoRequestSignAuthAttribute : Attribute;
