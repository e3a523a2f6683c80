/*
 * Gives the login outcomes that WriteLoginLog records: success 1, failure 2, and account locked 3.
 */
using System.ComponentModel;

namespace BelraNo.Ms.Data.Enums
{
    public enum MsLoginStatusEnum
    {
        [Description("成功")]
        SUCCESS = 1,
        [Description("失败")]
        FAIL = 2,
        [Description("账号被锁定")]
        LOCK = 3
    }
}
