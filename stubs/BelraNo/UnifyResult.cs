// Stand-in for the BelraNo framework (not served by any registry here): unified results and friendly errors.
using BelraNo.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Text.Json;

namespace BelraNo.UnifyResult
{
    public class RESTfulResult<T>
    {
        public int Code { get; set; }
        public object? Msg { get; set; }
        public T? Data { get; set; }
        public int TotalRecCount { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UnifyModelAttribute(Type modelType) : Attribute
    {
        public Type ModelType { get; } = modelType;
    }

    /// <summary>Turns action results, friendly errors and invalid models into <see cref="RESTfulResult{T}"/>.</summary>
    public class RESTfulResultProvider
    {
        public virtual IActionResult OnSucceeded(object? data) => new ObjectResult(new RESTfulResult<object> { Code = 200, Data = data });

        public virtual IActionResult OnException(Exception exception)
        {
            var (status, data) = exception is AppFriendlyException friendly ? (friendly.StatusCode, friendly.ErrorData) : (500, null);
            return new ObjectResult(new RESTfulResult<object> { Code = status, Msg = exception.Message, Data = data }) { StatusCode = status };
        }

        public virtual IActionResult OnValidateFailed(ModelStateDictionary modelState)
        {
            var errors = modelState.Where(e => e.Value?.Errors.Count > 0)
                .ToDictionary(e => e.Key, e => e.Value!.Errors.Select(x => x.ErrorMessage).ToArray());
            return new ObjectResult(new RESTfulResult<object>
            {
                Code = 400,
                Msg = string.Join("; ", errors.SelectMany(e => e.Value)),
                Data = errors,
            }) { StatusCode = 400 };
        }
    }

    public static class UnifyContext
    {
        public static JsonSerializerOptions GetSerializerSettings(ActionContext context) =>
            context.HttpContext.RequestServices.GetRequiredService<IOptions<JsonOptions>>().Value.JsonSerializerOptions;
    }

    /// <summary>Applies the registered <see cref="RESTfulResultProvider"/>, if any; files pass through.</summary>
    internal class UnifyResultFilter : IActionFilter, IOrderedFilter, IResultFilter, IExceptionFilter
    {
        public int Order => -3000;

        private static RESTfulResultProvider? Provider(FilterContext context) => context.HttpContext.RequestServices.GetService<RESTfulResultProvider>();

        public void OnActionExecuting(ActionExecutingContext context)
        {
            if (!context.ModelState.IsValid && Provider(context) is { } provider) context.Result = provider.OnValidateFailed(context.ModelState);
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }

        public void OnResultExecuting(ResultExecutingContext context)
        {
            if (Provider(context) is not { } provider) return;
            if (context.Result is EmptyResult) context.Result = provider.OnSucceeded(null);
            else if (context.Result is ObjectResult { Value: var value } && !IsUnified(value)) context.Result = provider.OnSucceeded(value);
        }

        public void OnResultExecuted(ResultExecutedContext context)
        {
        }

        public void OnException(ExceptionContext context)
        {
            if (Provider(context) is not { } provider) return;
            context.Result = provider.OnException(context.Exception);
            context.ExceptionHandled = true;
        }

        private static bool IsUnified(object? value) =>
            value?.GetType() is { IsGenericType: true } type && type.GetGenericTypeDefinition() == typeof(RESTfulResult<>);
    }
}

namespace BelraNo.FriendlyException
{
    /// <summary>An error meant for the caller: its message, status code and data reach the client.</summary>
    public class AppFriendlyException(string message, object? errorCode) : Exception(message)
    {
        public object? ErrorCode { get; } = errorCode;
        public int StatusCode { get; set; } = 400;
        public object? ErrorData { get; private set; }

        public AppFriendlyException SetData(object data)
        {
            ErrorData = data;
            return this;
        }
    }

    public static class Oops
    {
        public static AppFriendlyException Oh(string errorMessage) => new(errorMessage, null);

        public static AppFriendlyException Bah(string errorMessage) => new(errorMessage, null);
    }
}
