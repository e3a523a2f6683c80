// Stand-in for the BelraNo framework (not served by any registry here): captcha, local file storage,
// e-mail to a pickup folder, MD5, short ids, enum item lists and the system config table.
using System.ComponentModel.DataAnnotations;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using BelraNo.FriendlyException;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SqlSugar;

namespace BelraNo.Supports
{
    public interface ICaptchaProvider
    {
        Task<byte[]> GenerateCaptchaImageData(string key);
        Task<bool> Verify(string key, string value);
    }

    /// <summary>
    /// A random code kept for 5 minutes under <c>captcha:{key}</c>, compared case-insensitively and not
    /// consumed. No renderer is rebuilt: the image is a blank placeholder and the code goes to the log.
    /// </summary>
    public class CaptchaProvider(IDistributedCache cache, ILogger<CaptchaProvider> logger) : ICaptchaProvider
    {
        /// <summary>A blank 1x1 PNG.</summary>
        private static readonly byte[] Placeholder = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mP8/x8AAwMCAO+ip1sAAAAASUVORK5CYII=");

        public async Task<byte[]> GenerateCaptchaImageData(string key)
        {
            var code = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 4);
            await cache.SetStringAsync("captcha:" + key, code, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(5) });
            logger.LogInformation("Captcha {Key}: {Code}", key, code);
            return Placeholder;
        }

        public async Task<bool> Verify(string key, string value) =>
            await cache.GetStringAsync("captcha:" + key) is { } code && string.Equals(code, value, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Refuses the action unless the value named <paramref name="vcValueKey"/> (in the bound arguments,
    /// any case, else the query string) is the captcha of <c>{scene}:{client id}</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CaptchaAttribute(string scene, string vcValueKey) : Attribute, IAsyncActionFilter
    {
        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            var value = context.ActionArguments.Select(argument => string.Equals(argument.Key, vcValueKey, StringComparison.OrdinalIgnoreCase)
                    ? argument.Value?.ToString()
                    : argument.Value?.GetType().GetProperty(vcValueKey, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(argument.Value)?.ToString())
                .FirstOrDefault(v => v != null) ?? context.HttpContext.Request.Query[vcValueKey].ToString();
            var captcha = context.HttpContext.RequestServices.GetRequiredService<ICaptchaProvider>();
            if (string.IsNullOrEmpty(value) || !await captcha.Verify(scene + ":" + context.HttpContext.GetMkReqeustContext().RequestClientId, value))
            {
                throw Oops.Oh("验证码错误！");
            }
            await next();
        }
    }

    public class StorageResult
    {
        /// <summary>The URL the host serves the file at.</summary>
        public string AccessPath { get; set; } = string.Empty;
        /// <summary>Where the file lies on disk.</summary>
        public string SavePath { get; set; } = string.Empty;
    }

    public interface IStorageProvider
    {
        bool IsAllowedExtension(IFormFile file);
        Task<StorageResult> Save(Stream stream, string fileName);
    }

    public interface IResourceProvider
    {
        Task Remove(string path);
    }

    /// <summary>Files in the folder set by MkApp:UploadFolder, served under /uploads.</summary>
    public class LocalStorageProvider(IServiceProvider services) : IStorageProvider, IResourceProvider
    {
        public const string RequestPath = "/uploads";

        private static readonly HashSet<string> Extensions = new(StringComparer.OrdinalIgnoreCase)
        {
            ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".webp", ".mp4", ".mkv", ".avi", ".flv", ".wmv",
            ".pdf", ".txt", ".csv", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".zip",
        };

        public string Folder { get; } = MkApp.SettingPath(services, "MkApp:UploadFolder", "uploads");

        public bool IsAllowedExtension(IFormFile file) => Extensions.Contains(Path.GetExtension(file.FileName));

        public async Task<StorageResult> Save(Stream stream, string fileName)
        {
            var path = Path.Combine(Directory.CreateDirectory(Folder).FullName, Path.GetFileName(fileName));
            await using (var file = File.Create(path)) await stream.CopyToAsync(file);
            return new StorageResult { AccessPath = RequestPath + "/" + Uri.EscapeDataString(Path.GetFileName(path)), SavePath = path };
        }

        public Task Remove(string path)
        {
            File.Delete(path);
            return Task.CompletedTask;
        }
    }

    public class EmailFormData
    {
        public string Subject { get; set; } = string.Empty;
        public string? TemplateCode { get; set; }
        public object? TemplateParams { get; set; }
        public string Content { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
    }

    public class EmailResult
    {
        public string? Msg { get; set; }

        public bool IsSuccess() => Msg == null;
    }

    public interface IEmailProvider
    {
        Task<EmailResult> Send(EmailFormData data);
    }

    /// <summary>Writes each mail as an .eml file into the folder set by MkApp:MailPickupFolder.</summary>
    public class PickupFolderEmailProvider(IServiceProvider services) : IEmailProvider
    {
        private readonly string Folder = MkApp.SettingPath(services, "MkApp:MailPickupFolder", "mails");
        private readonly string From = services.GetRequiredService<IConfiguration>()["MkApp:MailFrom"] ?? "noreply@localhost";

        public async Task<EmailResult> Send(EmailFormData data)
        {
            try
            {
                using var smtp = new SmtpClient
                {
                    DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory,
                    PickupDirectoryLocation = Directory.CreateDirectory(Folder).FullName,
                };
                using var mail = new MailMessage(From, data.Email, data.Subject, data.Content) { IsBodyHtml = true };
                await smtp.SendMailAsync(mail);
                return new EmailResult();
            }
            catch (Exception e) when (e is SmtpException or FormatException or IOException)
            {
                return new EmailResult { Msg = e.Message };
            }
        }
    }

    [SugarTable("mk_sys_configs", IsDisabledUpdateAll = true)]
    [SugarIndex("unique_{table}_Key", nameof(Key), OrderByType.Asc, true)]
    public class SystemConfigEntity : BaseEntity
    {
        public string Key { get; set; } = string.Empty;
        public string? Type { get; set; }
        public string? Value { get; set; }
    }
}

namespace BelraNo.Supports.DistributedIDGenerator
{
    public class GenerationOptions
    {
        public int Length { get; set; } = 8;
        public bool UseNumbers { get; set; }
        public bool UseSpecialCharacters { get; set; }
    }

    public static class ShortIDGen
    {
        public static string NextID(GenerationOptions options) => RandomNumberGenerator.GetString(
            "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ" + (options.UseNumbers ? "0123456789" : "") + (options.UseSpecialCharacters ? "-_" : ""),
            options.Length);
    }
}

namespace BelraNo.DataEncryption
{
    public static class MD5Encryption
    {
        /// <summary>Lower-case hex of the MD5 of the UTF-8 text.</summary>
        public static string Encrypt(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}

namespace BelraNo.Extensions
{
    public class EnumItem<T>
    {
        public string Label { get; set; } = string.Empty;
        public T Value { get; set; } = default!;
    }

    public static class EnumExtensions
    {
        /// <summary>The members of an enum, labelled by their [Display] names.</summary>
        public static List<EnumItem<T>> GetEnumItemList<T>(Type enumType) =>
            enumType.GetFields(BindingFlags.Public | BindingFlags.Static).Select(field => new EnumItem<T>
            {
                Label = field.GetCustomAttribute<DisplayAttribute>()?.Name ?? field.Name,
                Value = (T)Convert.ChangeType(field.GetValue(null)!, typeof(T)),
            }).ToList();
    }
}
