/*
 * Request body naming a captcha scene and the value to verify; Required rejects either field when
 * empty, including the empty defaults.
 */
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Vos;

public class CaptchaVerifyVo
{
    /// <summary>
    /// 场景名称
    /// </summary>
    [Required(ErrorMessage = "场景名称不能为空")]
    public string Scene { get; set; } = "";
    /// <summary>
    /// 验证值
    /// </summary>
    [Required(ErrorMessage = "验证值不能为空")]
    public string VcValue { get; set; } = "";
}
