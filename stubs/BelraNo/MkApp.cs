// Stand-in for the BelraNo framework (not served by any registry here): the host that loads modules,
// the MkApp service locator, the DI markers and the base entity.
using System.Diagnostics;
using System.Reflection;
using System.Security.Claims;
using BelraNo.DependencyInjection;
using BelraNo.RequestExtensions.Logging;
using BelraNo.Supports;
using BelraNo.UnifyResult;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using SqlSugar;

namespace BelraNo
{
    /// <summary>A module the host loads: it adds its services and its part of the pipeline.</summary>
    public abstract class MkAppModule
    {
        public virtual void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
        }

        public virtual void Configure(IApplicationBuilder app)
        {
        }
    }

    public static class MkApp
    {
        internal static IServiceProvider? RootServices;

        public static List<MkAppModule> AppModules { get; } = [];

        public static HttpContext? HttpContext => RootServices?.GetService<IHttpContextAccessor>()?.HttpContext;

        private static IServiceProvider Services => HttpContext?.RequestServices ?? RootServices
            ?? throw new InvalidOperationException("The host has not started.");

        /// <summary>From the given provider, else the request's services, else the root.</summary>
        public static object? GetService(Type type, IServiceProvider? serviceProvider = null) => (serviceProvider ?? Services).GetService(type);

        public static T GetRequiredService<T>() where T : notnull => Services.GetRequiredService<T>();

        public static T GetOptions<T>() where T : class => GetRequiredService<IOptions<T>>().Value;

        public static string? GetTraceId() => Activity.Current?.TraceId.ToString() ?? HttpContext?.TraceIdentifier;

        public static string GetApiAccessPath(Assembly assembly, string path) => path;

        internal static long? CurrentUserId() =>
            long.TryParse(HttpContext?.User.FindFirstValue(ClaimTypes.NameIdentifier), out var id) ? id : null;

        /// <summary>A path from the settings, taken from the content root when relative.</summary>
        internal static string SettingPath(IServiceProvider services, string key, string fallback) =>
            Path.Combine(services.GetRequiredService<IWebHostEnvironment>().ContentRootPath,
                services.GetRequiredService<IConfiguration>()[key] ?? fallback);
    }

    public static class MkAppHostExtensions
    {
        /// <summary>Adds the framework and the given modules to the host.</summary>
        public static WebApplicationBuilder AddMkApp(this WebApplicationBuilder builder, params MkAppModule[] modules)
        {
            var services = builder.Services;
            MkApp.AppModules.AddRange(modules);
            services.AddHttpContextAccessor();
            services.AddDistributedMemoryCache();
            services.Configure<AppSettingsOptions>(builder.Configuration.GetSection("AppSettings"));
            services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie(options =>
            {
                options.Events.OnRedirectToLogin = context => { context.Response.StatusCode = StatusCodes.Status401Unauthorized; return Task.CompletedTask; };
                options.Events.OnRedirectToAccessDenied = context => { context.Response.StatusCode = StatusCodes.Status403Forbidden; return Task.CompletedTask; };
            });
            services.AddAuthorization();
            services.AddSingleton(sp =>
            {
                var dataFile = sp.GetRequiredService<IConfiguration>()["MkApp:DataFile"];
                var client = new SqlSugarScope(string.IsNullOrEmpty(dataFile) ? null : MkApp.SettingPath(sp, "MkApp:DataFile", ""));
                client.Aop.DataExecuting = FillAuditColumns;
                return client;
            });
            services.AddSingleton<ISqlSugarClient>(sp => sp.GetRequiredService<SqlSugarScope>());
            services.AddSingleton<ICaptchaProvider, CaptchaProvider>();
            services.AddSingleton<LocalStorageProvider>();
            services.AddSingleton<IStorageProvider>(sp => sp.GetRequiredService<LocalStorageProvider>());
            services.AddSingleton<IResourceProvider>(sp => sp.GetRequiredService<LocalStorageProvider>());
            services.AddSingleton<IEmailProvider, PickupFolderEmailProvider>();

            var mvc = services.AddControllers(options =>
            {
                options.Conventions.Add(new MkAppConvention());
                options.Filters.Add<RequestLoggingMonitorFilter>();
                options.Filters.Add<UnifyResultFilter>();
                options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
            });
            mvc.ConfigureApplicationPartManager(manager => manager.FeatureProviders.Add(new DataviewTreeControllerFeatureProvider()));
            foreach (var assembly in modules.Select(m => m.GetType().Assembly).Distinct())
            {
                mvc.AddApplicationPart(assembly);
                AddMarkedServices(services, assembly);
            }
            foreach (var module in modules) module.ConfigureServices(services, builder.Configuration);
            return builder;
        }

        /// <summary>Sets up the pipeline: uploads, the modules' parts, authentication and the controllers.</summary>
        public static WebApplication UseMkApp(this WebApplication app)
        {
            MkApp.RootServices = app.Services;
            var uploads = Directory.CreateDirectory(app.Services.GetRequiredService<LocalStorageProvider>().Folder).FullName;
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(uploads), RequestPath = LocalStorageProvider.RequestPath });
            foreach (var module in MkApp.AppModules) module.Configure(app);
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();
            return app;
        }

        /// <summary>Classes marked IScoped or ISingleton serve their other interfaces.</summary>
        private static void AddMarkedServices(IServiceCollection services, Assembly assembly)
        {
            Type[] markers = [typeof(IScoped), typeof(ISingleton), typeof(IPrivateDependency)];
            foreach (var type in assembly.ExportedTypes.Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                ServiceLifetime? lifetime = typeof(ISingleton).IsAssignableFrom(type) ? ServiceLifetime.Singleton
                    : typeof(IScoped).IsAssignableFrom(type) ? ServiceLifetime.Scoped : null;
                if (lifetime == null) continue;
                services.Add(new ServiceDescriptor(type, type, lifetime.Value));
                foreach (var contract in type.GetInterfaces().Except(markers))
                {
                    services.Add(new ServiceDescriptor(contract, sp => sp.GetRequiredService(type), lifetime.Value));
                }
            }
        }

        private static void FillAuditColumns(object row, DataFilterType type)
        {
            if (row is not BaseEntity entity) return;
            var userId = MkApp.CurrentUserId();
            if (type == DataFilterType.InsertByObject)
            {
                entity.CreatedAt ??= DateTime.Now;
                entity.UpdatedAt ??= entity.CreatedAt;
                entity.Creator ??= userId;
                entity.Modifier ??= userId;
            }
            else
            {
                entity.UpdatedAt = DateTime.Now;
                entity.Modifier = userId ?? entity.Modifier;
            }
        }
    }

    public class AppSettingsOptions
    {
        public string AppName { get; set; } = string.Empty;
    }

    /// <summary>The columns every table has; the framework fills the audit columns on insert and update.</summary>
    public abstract class BaseEntity
    {
        public long Id { get; set; }
        public string? Memo { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public long? Creator { get; set; }
        public long? Modifier { get; set; }
    }

    /// <summary>Marks tables with a valid flag.</summary>
    public interface IValidDataFilter;

    /// <summary>Marks tables with a logical delete flag.</summary>
    public interface ILogicDeletedFilter;

    /// <summary>Column converter name: the value is stored as JSON (the store keeps it as an object).</summary>
    public class BytesToJson;

    /// <summary>Column converter name: the text is stored as bytes (the store keeps it as text).</summary>
    public class BytesToStringConvert;

    public interface IDataOperationFilter
    {
        void Handler(SqlSugarClient client, DiffLogModel model);
    }

    /// <summary>What a request says of itself; the client id comes from the X-Client-Id header.</summary>
    public class MkRequestContext
    {
        public string RequestClientId { get; set; } = string.Empty;
    }
}

namespace BelraNo.DependencyInjection
{
    public interface IScoped;

    public interface ISingleton;

    /// <summary>A marker; such classes are registered like any other.</summary>
    public interface IPrivateDependency;
}

namespace Microsoft.AspNetCore.Http
{
    public static class MkHttpContextExtensions
    {
        public static string? GetRemoteIpAddressToIPv4(this HttpContext context) => context.Connection.RemoteIpAddress?.MapToIPv4().ToString();

        public static BelraNo.MkRequestContext GetMkReqeustContext(this HttpContext context) =>
            new() { RequestClientId = context.Request.Headers["X-Client-Id"].ToString() };
    }
}
