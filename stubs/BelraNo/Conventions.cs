// Stand-in for the BelraNo framework (not served by any registry here): routing conventions, body
// binding, NotAllowAccessAction, the dataview tree controllers and the request logging filter.
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using BelraNo.Dataview;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.DependencyInjection;

namespace BelraNo
{
    /// <summary>Kept for API documentation; it has no effect here.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class ApiDescriptionSettingsAttribute : Attribute
    {
        public int Order { get; set; }
    }

    /// <summary>
    /// A dataview controller with no route gets <c>dv/{kebab name}</c>; an action with no template gets
    /// its kebab method name; complex parameters with no binding attribute come from the JSON body;
    /// actions named by [NotAllowAccessAction] on the controller or its dataview are removed.
    /// </summary>
    internal partial class MkAppConvention : IApplicationModelConvention
    {
        [GeneratedRegex("(?<!^)([A-Z])")]
        private static partial Regex WordStart();

        internal static string Kebab(string name) => WordStart().Replace(name, "-$1").ToLowerInvariant();

        internal static Type? DataviewType(Type? controller)
        {
            for (; controller != null; controller = controller.BaseType)
            {
                if (controller.IsGenericType && controller.GetGenericTypeDefinition() == typeof(DataviewApiController<>)) return controller.GetGenericArguments()[0];
            }
            return null;
        }

        public void Apply(ApplicationModel application)
        {
            foreach (var controller in application.Controllers)
            {
                var dataview = DataviewType(controller.ControllerType);
                if (dataview != null && controller.Selectors.All(s => s.AttributeRouteModel == null))
                {
                    var name = controller.ControllerType.IsGenericType ? Regex.Replace(dataview.Name, "Dv$", "") : controller.ControllerName;
                    foreach (var selector in controller.Selectors) selector.AttributeRouteModel = new AttributeRouteModel(new RouteAttribute("dv/" + Kebab(name)));
                }
                var blocked = controller.ControllerType.GetCustomAttributes<NotAllowAccessActionAttribute>()
                    .Concat(dataview?.GetCustomAttributes<NotAllowAccessActionAttribute>() ?? [])
                    .SelectMany(a => a.Actions).ToHashSet();
                foreach (var action in controller.Actions.ToList())
                {
                    if (blocked.Contains(action.ActionMethod.Name))
                    {
                        controller.Actions.Remove(action);
                        continue;
                    }
                    foreach (var selector in action.Selectors.Where(s => s.AttributeRouteModel?.Template == null))
                    {
                        selector.AttributeRouteModel = new AttributeRouteModel(new RouteAttribute(Kebab(action.ActionMethod.Name)));
                    }
                    foreach (var parameter in action.Parameters.Where(p => p.BindingInfo?.BindingSource == null && !IsSimple(p.ParameterType)))
                    {
                        parameter.BindingInfo ??= new BindingInfo();
                        parameter.BindingInfo.BindingSource = BindingSource.Body;
                    }
                }
            }
        }

        private static bool IsSimple(Type type) =>
            typeof(IFormFile).IsAssignableFrom(type) || type == typeof(CancellationToken) || TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string));
    }

    /// <summary>Adds a tree controller for each [DataviewTree] class of the modules that asks for one.</summary>
    internal class DataviewTreeControllerFeatureProvider : IApplicationFeatureProvider<ControllerFeature>
    {
        public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
        {
            var types = MkApp.AppModules.Select(m => m.GetType().Assembly).Distinct().SelectMany(a => a.ExportedTypes)
                .Where(t => t.GetCustomAttribute<DataviewTreeAttribute>(false)?.CreateApiController == true);
            foreach (var type in types)
            {
                feature.Controllers.Add(typeof(DataviewTreeApiController<>).MakeGenericType(type).GetTypeInfo());
            }
        }
    }
}

namespace BelraNo.RequestExtensions.Logging
{
    public interface IRequestLogProvider
    {
        void WriteRequestLog(RequestLoggingData logData);
        void WriteErrorLog(RequestLoggingData logData, Exception ex);
    }

    public class RequestLoggingData
    {
        public LogRequestInfo? LogRequestInfo { get; set; }
        public LogResponseInfo? LogResponseInfo { get; set; }
    }

    public class LogRequestInfo
    {
        public string? RemoteIPv4 { get; set; }
        public long TimeOperationElapsedMilliseconds { get; set; }
        public string? RequestClientId { get; set; }
        public string? HttpMethod { get; set; }
        public string? RequestUrl { get; set; }
        public string? TraceId { get; set; }
    }

    public class LogResponseInfo
    {
        public List<string> ExceptionInfo { get; set; } = [];
        public List<string> ValidationInfo { get; set; } = [];
    }

    /// <summary>Times each action and hands what it saw to the registered <see cref="IRequestLogProvider"/>.</summary>
    public class RequestLoggingMonitorFilter : IAsyncActionFilter, IOrderedFilter
    {
        public int Order => int.MinValue;

        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            var watch = Stopwatch.StartNew();
            var validation = context.ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage).ToList();
            var executed = await next();
            var provider = context.HttpContext.RequestServices.GetService<IRequestLogProvider>();
            if (provider == null) return;
            var request = context.HttpContext.Request;
            var data = new RequestLoggingData
            {
                LogRequestInfo = new LogRequestInfo
                {
                    RemoteIPv4 = context.HttpContext.GetRemoteIpAddressToIPv4(),
                    TimeOperationElapsedMilliseconds = watch.ElapsedMilliseconds,
                    RequestClientId = context.HttpContext.GetMkReqeustContext().RequestClientId,
                    HttpMethod = request.Method,
                    RequestUrl = request.Path + request.QueryString,
                    TraceId = MkApp.GetTraceId(),
                },
                LogResponseInfo = new LogResponseInfo
                {
                    ExceptionInfo = executed.Exception is { } e ? [e.GetType().Name + ": " + e.Message] : [],
                    ValidationInfo = validation,
                },
            };
            provider.WriteRequestLog(data);
            if (executed.Exception != null) provider.WriteErrorLog(data, executed.Exception);
        }
    }
}
