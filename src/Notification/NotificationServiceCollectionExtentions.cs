/*
 * Registers the notification module in dependency injection. It adds a startup filter, then scans
 * the exported types of each app module's assembly for concrete INotificationService
 * implementations. Each type gets a key and is registered as a singleton under it, while Notify
 * keeps a type map and a label list for lookup and display.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using BelraNo.Ms.Notification.Data;
using System.Reflection;

namespace BelraNo.Ms.Notification
{
    public static class NotificationServiceCollectionExtentions
    {
        /// <summary>
        /// 注册通知模块
        /// </summary>
        /// <param name="services"></param>
        public static void AddMsNotification(this IServiceCollection services)
        {
            services.AddTransient<IStartupFilter, NotificationStartupFilter>();
            //获取实现INotificationService的类
            foreach (var module in MkApp.AppModules)
            {

                var assembly = module.GetType().Assembly;

                var serviceImplementTypes = assembly.ExportedTypes
                    .Where(it => typeof(INotificationService).IsAssignableFrom(it)
                                && !it.IsInterface).ToList();

                foreach (var type in serviceImplementTypes)
                {
                    var attribute = type.GetCustomAttribute<NotificationTypeAttribute>();
                    // With no attribute key, the key is the class name with every
                    // "NotificationService" removed, upper-cased: "SmsNotificationService" becomes
                    // "SMS". The attribute's Desc, or else this key, becomes the label.
                    var key = attribute?.Key ?? type.Name.Replace("NotificationService", "").ToUpper();
                    // When a key is already taken, the later type is neither registered nor
                    // listed, so the first one found by module and export order wins.
                    if (Notify.ServiceTypeMap.TryAdd(key, type))
                    {
                        services.AddSingleton(type);
                        Notify.Types.Add(new NotificationTypeItem { Label = attribute?.Desc ?? key, Value = key });
                    }
                }

            }
        }
    }
}
