/*
 * Names the two checks, access and login, that IIpAccessControlService.Verify takes as its type.
 */
using System.ComponentModel;

namespace BelraNo.Ms.Data.Enums {


    /// <summary>
    /// 用户安全类型
    /// </summary>
    public enum MsSecurityTypeEnum {

        [Description("访问")]
        ACCESS = 1,
        [Description("登录")]
        LOGIN = 2
    }
}
