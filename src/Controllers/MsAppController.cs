/*
 * Serves the application-side HTTP endpoints under the "app" route: login, logout, password
 * change, account application, login info, captcha image and verification, and file upload. Every
 * action needs MsAuthorize except those marked AllowAnonymous: Login, AccountApply, VerifyResult,
 * VerificationImage and Logout. Account writes go through the injected account service, while
 * login, logout and auth data come from IMsAppService, which is resolved from MkApp on each call.
 * Captcha keys are built as scene + ":" + client id, so the image and verify endpoints must be
 * given the same scene and client id for a check to match.
 */
#nullable disable

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using BelraNo;
using BelraNo.Authorization;
using BelraNo.Dataview;
using BelraNo.FriendlyException;
using BelraNo.Ms;
using BelraNo.Ms.Data.Dtos;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;
using BelraNo.Ms.Data.Vos;
using BelraNo.Ms.Filters;
using BelraNo.Ms.Services;
using BelraNo.RequestExtensions;
using BelraNo.Supports;
using SqlSugar;

namespace BelraNo.Ms.Controllers
{
    /// <summary>
    /// 应用端
    /// </summary>
    [ApiDescriptionSettings(Order = 999)]
    [MsAuthorize]
    [Route("app")]
    public class MsAppController : ControllerBase
    {
        readonly IAuthenticationServiceProvider AuthenticationServiceProvider;
        readonly ICaptchaProvider CaptchaProvider;
        private readonly IMsAccountService _accountService;


        public MsAppController(IAuthenticationServiceProvider authenticationServiceProvider
            , ICaptchaProvider captchaProvider, IMsAccountService msAccountService)
        {

            AuthenticationServiceProvider = authenticationServiceProvider;
            CaptchaProvider = captchaProvider;
            _accountService = msAccountService;
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginVO"></param>
        /// <returns></returns>
        [HttpPost]
        [LoginAction]
        [AllowAnonymous]
        [Captcha("Login", vcValueKey: "vCode")]
        public virtual LoginResultDto Login([FromBody] LoginVo loginVO)
        {
            
            // The Captcha attribute is given scene "Login" and reads its value from the "vCode"
            // key; account and password are passed on unchanged.
            return MkApp.GetRequiredService<IMsAppService>().Login(loginVO.Account, loginVO.Password);

        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="data"></param>
        [HttpPost]
        [Captcha("ModifyPassword", vcValueKey: "vCode")]
        public virtual void ModifyPassword([FromBody] ModifyPasswordVo data)
        {

            // The current password travels in Password on an MsAccount that holds only the
            // caller's Id, and the new password is passed as the second argument.
            _accountService.ModifyPassword(new MsAccount() {
                Id = AuthenticationServiceProvider.GetAuthUserId().Value,
                Password=data.Password

            },data.NewPassword);
        }

        /// <summary>
        /// 申请账号
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [AllowAnonymous]
        [Captcha("AccountApply", vcValueKey: "vCode")]
        public virtual async Task<object> AccountApply(ApplyAccountVo data)
        {
            // The applied account is inserted with Valid set to N and no password, so it starts
            // out not valid.
            var result=await _accountService.AsInsertable(new MsAccount() { 
                Account=data.Account,
                Email=data.Email,
                Phone=data.Phone,
                Valid=YesOrNoEnum.N
            }).ExecuteCommandAsync();
            // ExecuteCommandAsync returns the affected row count, so zero rows is treated as a
            // failure; on success the action returns null.
            if(result <= 0) {
                throw new Exception("申请账号失败，请联系管理员");
            }
            return null;
        }

        /// <summary>
        /// 获取登录信息
        /// </summary>
        /// <exception cref="Exception"></exception>
        [HttpGet]
        public virtual async Task<IAppAuthResult> GetLoginInfo()
        {
            var loginMemberId = await AuthenticationServiceProvider.GetAuthUserIdAsync();
            // With no authenticated member id, a plain Exception is thrown instead of returning
            // empty auth data.
            if (loginMemberId.HasValue)
            {
                return await MkApp.GetRequiredService<IMsAppService>().GetAppAuthResult(loginMemberId.Value);
            }
            else
            {
                throw new Exception("无权限访问！");
            }
        }

        /// <summary>
        /// 验证码验证
        /// </summary>
        [HttpPost("captcha/verify")]
        [AllowAnonymous]
        public virtual async Task VerifyResult([FromBody] CaptchaVerifyVo data)
        {
            var requestContext = HttpContext.GetMkReqeustContext();
            // The client id is required because it forms part of the captcha key.
            if (string.IsNullOrEmpty(requestContext.RequestClientId))
                throw Oops.Oh("请求客户端标识不能为空！");

            // For scene "Login" and client id "abc", the key is "Login:abc", and it must match the
            // key used when the image was generated.
            if (!await CaptchaProvider.Verify(data.Scene + ":" + requestContext.RequestClientId, data.VcValue))
                throw Oops.Oh("验证失败！");
        }

        /// <summary>
        /// 滑动验证码
        /// </summary>
        [HttpGet("captcha/rotation/image")]
        [AllowAnonymous]
        [NoRequestSignAuth]
        public virtual async Task<IActionResult> VerificationImage(string scene, string rcid)
        {

            var requestContext = HttpContext.GetMkReqeustContext();
            // The rcid query value takes priority, and the request's client id is used only when
            // rcid is empty.
            if (string.IsNullOrEmpty(rcid))
                rcid = requestContext.RequestClientId;
            // If the scene or the client id is empty, an empty byte array is returned as image/png
            // rather than an error.
            var data = string.IsNullOrEmpty(scene) || string.IsNullOrEmpty(rcid) ? Array.Empty<byte>() : await CaptchaProvider.GenerateCaptchaImageData(scene + ":" + rcid);
            return new FileContentResult(data, "image/png");
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="isRandomFileName">生成随机文件名</param>
        /// <param name="saveToMaterial">是否存入素材库 1=是 其它=不存入 （存库时 groupId、type 参数有效）</param>
        /// <param name="groupId">素材分组ID</param>
        /// <param name="type">素材类型文件类型将被忽略</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost("file/upload")]
        [RequestSizeLimit(100_000_000)]
        [NoRequestSignAuth]
        public async Task<object> FileUpload(IFormFile file, [FromForm] string isRandomFileName, [FromForm] int? saveToMaterial, [FromForm] long? groupId, [FromForm] MaterialTypeEnum? type)
        {
            var storageProvider = MkApp.GetRequiredService<IStorageProvider>();
            if (!storageProvider.IsAllowedExtension(file))
                throw Oops.Bah("上传文件不合法！");
            string fileName = Path.GetFileName(file.FileName.Replace('\\', '/'));
            if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
                throw Oops.Bah("上传文件不合法！");
            // A random name is used when the flag is "1" or missing, and any other value keeps the
            // client's name. The random name is 32 hex digits plus the original extension.
            if (isRandomFileName == "1" || string.IsNullOrEmpty(isRandomFileName))
                fileName = $"{Guid.NewGuid().ToString("N")}{Path.GetExtension(file.FileName) }";
            var result = await storageProvider.Save(file.OpenReadStream(), fileName);

            // Only a value of exactly 1 writes a material record; null or any other value just
            // stores the file.
            if (saveToMaterial == 1)
            {
                var db = MkApp.GetRequiredService<ISqlSugarClient>();
                try
                {
                    // When no type is given, it is taken from the lowercased extension: listed
                    // image extensions give IMAGE, listed video extensions give VIDEO, and
                    // anything else gives DOC.
                    if (type == null)
                    {
                        //判断文件类型
                        var ex = Path.GetExtension(file.FileName);
                        //获取文件后缀
                        var extName = ex.Substring(1, ex.Length - 1);
                        var imgExt = new List<string>() { "jpg", "jpeg", "png", "gif", "bmp", "tif" };
                        var videoExt = new List<string>() { "mp4", "mkv", "avi", "flv", "wmv" };
                        if (imgExt.Contains(extName.ToLower()))
                        {
                            type = MaterialTypeEnum.IMAGE;
                        }
                        else if (videoExt.Contains(extName.ToLower()))
                        {
                            type = MaterialTypeEnum.VIDEO;
                        }
                        else
                        {
                            type = MaterialTypeEnum.DOC;
                        }
                    }
                    // The group check runs inside the try block, so a missing group also removes
                    // the file that was already stored.
                    if (groupId == null)
                    {
                        throw Oops.Bah("请指定素材分组!");
                    }
                    db.Insertable(new Material()
                    {
                        Desc = $"[{Math.Round(file.Length / 1024.0 / 1024 * 100) / 100.0} MB] {file.FileName}",

                        Type = type.Value,//文件类型
                        MaterialGroupId = groupId, //分组
                        Path = result.AccessPath
                    }).AutoExecuteReturnRecId();
                }
                catch (Exception e)
                {

                    // The saved file is removed through its SavePath so that a failed record does
                    // not leave an unlisted file, and the error is then rethrown with the cause's
                    // message.
                    await ((IResourceProvider)storageProvider).Remove(result.SavePath);
                    throw Oops.Bah("素材上传失败!" + e.Message);
                }
            }

            // Only the public access path is returned, as "url".
            return new { url = result.AccessPath };
        }

        /// <summary>
        /// 退出系统
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [AllowAnonymous]
        public virtual async Task Logout()
        {
            // Logout is anonymous and defers entirely to IMsAppService.
            await MkApp.GetRequiredService<IMsAppService>().Logout();
        }
    }
}
