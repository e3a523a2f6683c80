using BelraNo.Authorization;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Dtos;
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys;

/// <summary>
/// 我的账号
/// </summary>
[SugarTable("mk_ms_accounts", IsDisabledUpdateAll = true)]
[SugarIndex("unique_{table}_Email", nameof(Email), OrderByType.Asc, unique: true)]
[SugarIndex("unique_{table}_Phone", nameof(Phone), OrderByType.Asc, unique: true)]
[SugarIndex("unique_{table}_Account", nameof(Account), OrderByType.Asc, unique: true)]
public class MsAccount : BaseEntity, IValidDataFilter, ILogicDeletedFilter
{
    /// <summary>
    /// 邮箱
    /// </summary>
    [SugarColumn(ColumnName = "email", Length = 50)]
    public string? Email { get; set; }

    /// <summary>
    /// 登录账号
    /// </summary>
    [SugarColumn(ColumnName = "account", Length = 50)]
    public string Account { get; set; } = string.Empty;

    /// <summary>
    /// 联系电话区号
    /// </summary>
    [SugarColumn(ColumnName = "phone_area_code", Length = 5)]
    public string? PhoneAreaCode { get; set; }

    /// <summary>
    /// 联系电话
    /// </summary>
    [SugarColumn(ColumnName = "phone", Length = 15)]
    public string? Phone { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    [SugarColumn(ColumnName = "password", Length = 100)]
    public string? Password { get; set; }


    /// <summary>
    /// 头像
    /// </summary>
    [SugarColumn(ColumnName = "avatar", Length = 250)]
    public string? Avatar { get; set; }

    /// <summary>
    /// 登录错误日期
    /// </summary>
    [SugarColumn(ColumnName = "error_datetime")]
    public DateTime? ErrorDatetime { get; set; }

    /// <summary>
    /// 解锁日期
    /// </summary>
    [SugarColumn(ColumnName = "unlock_datetime")]
    public DateTime? UnlockDatetime { get; set; }

    /// <summary>
    /// 密码修改日期
    /// </summary>
    [SugarColumn(ColumnName = "password_update_datetime")]
    public DateTime? PasswordUpdateDatetime { get; set; }

    /// <summary>
    /// 错误次数
    /// </summary>
    [SugarColumn(ColumnName = "error_count", Length = 2, DefaultValue = "0")]
    public int ErrorCount { get; set; } = 0;

    /// <summary>
    /// 是否已锁定(冻结)不可用
    /// </summary>
    [SugarColumn(ColumnName = "is_lock", ColumnDataType = MsStaticKeys.ColumnDataTypeTinyint1, Length = MsStaticKeys.ColumnLengthTinyint1, DefaultValue = "0")]
    public YesOrNoEnum IsLock { get; set; } = YesOrNoEnum.NO;

    /// <summary>
    /// 账户身份
    /// </summary>
    [SugarColumn(ColumnName = "identity", ColumnDataType = MsStaticKeys.ColumnDataTypeInt1, Length = MsStaticKeys.ColumnLengthInt1, DefaultValue = "1")]
    public AccountIdentityEnum Identity { get; set; } = AccountIdentityEnum.USER;

    /// <summary>
    /// 是否有效数据
    /// </summary>
    [SugarColumn(ColumnName = "valid", ColumnDataType = MsStaticKeys.ColumnDataTypeInt1, Length = MsStaticKeys.ColumnLengthInt1, DefaultValue = "1")]
    public YesOrNoEnum Valid { get; set; } = YesOrNoEnum.YES;

    /// <summary>
    /// 是否逻辑删除
    /// </summary>
    [SugarColumn(ColumnName = "is_delete", ColumnDataType = MsStaticKeys.ColumnDataTypeTinyint1, Length = MsStaticKeys.ColumnLengthTinyint1, DefaultValue = "0")]
    public YesOrNoEnum IsDelete { get; set; } = YesOrNoEnum.NO;


}
