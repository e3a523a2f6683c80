/*
 * Records HTTP request logs. Each completed request becomes a RequestLog row stored through
 * SqlSugar, tagged with the signed-in user. Errors go only to the ILogger. The constructor opens a
 * service scope and resolves the logger, the database client and the authentication provider from
 * it. These objects stay valid until Dispose ends that scope.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using BelraNo.Ms.Data.Entitys;
using BelraNo.Authorization;
using BelraNo.RequestExtensions.Logging;
using BelraNo.Ms.Services;

using SqlSugar;

namespace BelraNo.Ms.Providers
{
    public class DbRequestLogProvider : IRequestLogProvider, IDisposable
    {
        private readonly ILogger Logger;

        private readonly IServiceScope ServiceScope;

        private readonly ISqlSugarClient DbClient;

        private readonly IAuthenticationServiceProvider AuthenticationServiceProvider;

        public DbRequestLogProvider(IServiceScopeFactory serviceScopeFactory)
        {
            // This scope belongs to the provider and is released only in Dispose. Every service
            // resolved below lives as long as the provider.
            ServiceScope = serviceScopeFactory.CreateScope();
            Logger = ServiceScope.ServiceProvider.GetRequiredService<ILogger<RequestLoggingMonitorFilter>>();
            // Asks for the concrete SqlSugarScope registration, not ISqlSugarClient.
            DbClient = ServiceScope.ServiceProvider.GetRequiredService<SqlSugarScope>();
            AuthenticationServiceProvider = ServiceScope.ServiceProvider.GetRequiredService<IAuthenticationServiceProvider>();
        }

        public void WriteErrorLog(RequestLoggingData logData, Exception ex)
        {
            Logger.LogError(ex, ex.Message);
        }

        public void WriteRequestLog(RequestLoggingData logData)
        {
            // The method is synchronous, so the async user lookup is blocked on.
            // GetAwaiter().GetResult() rethrows the original exception instead of an
            // AggregateException.
            var authUser = AuthenticationServiceProvider.GetAuthUser<MsAuthUserIdentity>().GetAwaiter().GetResult();
            // UserName uses the nickname, else the account, else "anonymous". IsError is 1 when
            // either the exception list or the validation list has entries. If LogResponseInfo is
            // null, both comparisons are null > 0, which is false, so IsError is 0.
            _ = DbClient
                .Insertable<RequestLog>(new RequestLog()
                {
                    UserName = authUser?.NickName ?? authUser?.Account ?? "anonymous",
                    IpAddress = logData.LogRequestInfo?.RemoteIPv4 ?? "",
                    TimeOperationElapsedMilliseconds = logData.LogRequestInfo?.TimeOperationElapsedMilliseconds ?? 0,
                    ClientId = logData.LogRequestInfo?.RequestClientId ?? "",
                    HttpMethod = logData.LogRequestInfo?.HttpMethod ?? "Unknow",
                    RequestUrl = logData.LogRequestInfo?.RequestUrl ?? "",
                    TraceId = logData.LogRequestInfo?.TraceId ?? "",
                    //发生错误
                    IsError = logData.LogResponseInfo?.ExceptionInfo.Count > 0 || logData.LogResponseInfo?.ValidationInfo.Count > 0 ? 1 : 0,
                    Content = logData
                })
                .AutoExecuteReturnRecId();
        }

        /// <summary>
        /// Disposing the scope also disposes the services resolved from it. Do not use the provider
        /// after this call.
        /// </summary>
        public void Dispose()
        {
            ServiceScope.Dispose();
        }
    }
}
