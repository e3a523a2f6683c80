/*
 * Puts a branch in front of the rest of the pipeline that serves the notification hub. The branch
 * path comes from MkApp.GetApiAccessPath with "/hubs", and the hub sits at "/notification" inside
 * it. Requests matching the branch get their own routing, authentication and authorization. All
 * other requests continue down the normal pipeline.
 */
using BelraNo.Ms.Notification.Hubs;

namespace BelraNo.Ms.Notification;

/// <summary>
/// 通知路由启动过滤器
/// </summary>
public class NotificationStartupFilter : IStartupFilter
{
    public Action<IApplicationBuilder>? Configure(Action<IApplicationBuilder>? appNext)
    {
        return app =>
        {
            string notificationAccessPath = MkApp.GetApiAccessPath(typeof(NotificationStartupFilter).Assembly, "/hubs");

            app.Map(notificationAccessPath, app =>
            {
                app.UsePathBase(notificationAccessPath);
                app.UseRouting();
                app.UseAuthentication();
                app.UseAuthorization();
                app.UseEndpoints(endpoint =>
                {
                    endpoint.MapHub<NotificationHub>("/notification");
                });
            });

            // The remaining configuration runs after the branch, so the hub path is matched first.
            appNext.Invoke(app);
        };
    }
}
