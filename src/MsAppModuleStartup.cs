/*
 * Wires the Ms module into the host in two phases. ConfigureServices binds options, registers its
 * services, SignalR, notification and two jobs, sets a Mapster mapping, and fills the two static
 * receiver collections from the loaded modules' assemblies. Configure then adds a global query
 * filter and the IP access middleware. The static list and map are shared process-wide and are
 * filled here, so readers find them populated once ConfigureServices has run.
 */
using System.Reflection;
using BelraNo.Authorization;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Filters;
using BelraNo.Ms.Jobs;
using BelraNo.Ms.Message;
using BelraNo.Ms.Middlewares;
using BelraNo.Ms.Notification;
using BelraNo.Ms.Providers;
using BelraNo.Ms.Services;
using BelraNo.RequestExtensions.Logging;
using BelraNo.Schedule;
using BelraNo.UnifyResult;
using Mapster;
using SqlSugar;

namespace BelraNo.Ms;

/// <summary>
/// 模块启动：宿主加载模块时调用
/// </summary>
public class MsAppModuleStartup : MkAppModule
{
    /// <summary>
    /// 消息接收器类型
    /// </summary>
    public static List<MessageReceiverTypeItem> MessageReceiverTypes { get; } = [];

    /// <summary>
    /// 消息接收器：类型关键字 => 接收器
    /// </summary>
    public static Dictionary<string, IMessageReceiver> MessageReceiverMap { get; } = [];

    public override void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<MsSettingsOptions>(configuration.GetSection("MsSettings"));
        // Configure resolves this same singleton from the root provider to build the member data
        // filter.
        services.AddSingleton<IAuthenticationServiceProvider, MsAppAuthenticationServiceProvider>();
        services.AddScoped<IMsAppService, MsAppServiceImpl<MsAuthUserIdentity>>();
        services.AddSingleton<RESTfulResultProvider, MsAppResultProvider>();
        services.AddSingleton<IRequestLogProvider, DbRequestLogProvider>();
        services.AddSignalR();
        services.AddMsNotification();
        services.AddJob<MsAppLogClearJob>();
        services.AddJob<MsMessageClearJob>();

        // Mapster: Key goes to ActionCode and Name to ActionName, while other members still map by
        // matching names.
        TypeAdapterConfig<Permission, AppPermissionPoint>.NewConfig()
            .Map(dest => dest.ActionCode, src => src.Key)
            .Map(dest => dest.ActionName, src => src.Name);

        //获取[MessageReceiver]标记的接收器
        foreach (var module in MkApp.AppModules)
        {
            // A type is taken when it is exported, is not an interface, implements
            // IMessageReceiver and carries [MessageReceiver].
            var receiverTypes = module.GetType().Assembly.ExportedTypes
                .Where(it => typeof(IMessageReceiver).IsAssignableFrom(it) && !it.IsInterface && it.GetCustomAttribute<MessageReceiverAttribute>() != null);
            foreach (var type in receiverTypes)
            {
                var attribute = type.GetCustomAttribute<MessageReceiverAttribute>()!;
                // With no Key, every "MessageReceiver" is removed from the type name and the rest
                // is uppercased, so SmsMessageReceiver gives "SMS".
                var key = attribute.Key ?? type.Name.Replace("MessageReceiver", "").ToUpper();
                // The instance is created before TryAdd, so each type needs a public parameterless
                // constructor. When a key is already taken, the new instance is dropped and no
                // label is added, which keeps the list and the map one-to-one.
                if (MessageReceiverMap.TryAdd(key, (IMessageReceiver)Activator.CreateInstance(type)!))
                {
                    MessageReceiverTypes.Add(new MessageReceiverTypeItem { Label = attribute.Desc, Value = key });
                }
            }
        }
    }

    public override void Configure(IApplicationBuilder app)
    {
        //成员数据只查询当前登录账号的
        var authenticationServiceProvider = app.ApplicationServices.GetRequiredService<IAuthenticationServiceProvider>();
        // The lambda captures the provider, so the user id is read when a query on an
        // IMemberDataFilter table is built, not once here at startup.
        app.ApplicationServices.GetRequiredService<ISqlSugarClient>().QueryFilter
            .AddTableFilter<IMemberDataFilter>(it => it.AccountId == authenticationServiceProvider.GetAuthUserId());
        app.UseMiddleware<IpAccessControlMiddleware>();
    }
}
