/*
 * Maps member accounts to the mk_sys_members table. Email, phone and account must each be unique.
 * The table also stores the password, profile details, failed-login and unlock times, and the
 * super, lock, delete and valid flags. The class implements IValidDataFilter and
 * ILogicDeletedFilter.
 */
using SqlSugar;
using System;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// The doubled braces in these interpolated strings produce a literal {table} in each index
    /// name.
    /// </summary>
    [SugarTable("mk_sys_members", IsDisabledUpdateAll = true)]
    [SugarIndex($"unique_{{table}}_Email", nameof(Email), OrderByType.Asc, true)]
    [SugarIndex($"unique_{{table}}_Phone", nameof(Phone), OrderByType.Asc, true)]
    [SugarIndex($"unique_{{table}}_Account", nameof(Account), OrderByType.Asc, true)]
    public class MsMemberEntity : BaseEntity, IValidDataFilter, ILogicDeletedFilter
    {
        /// <summary>
        /// The text columns below have fixed lengths, for example 50 for account, name and email,
        /// and 15 for phone.
        /// </summary>
        [SugarColumn(ColumnName = "wechat_no", Length = 50)]
        public string WechatNo { get; set; }

        [SugarColumn(ColumnName = "name", Length = 50)]
        public string Name { get; set; }

        [SugarColumn(ColumnName = "nick_name", Length = 50)]
        public string NickName { get; set; }

        [SugarColumn(ColumnName = "email", Length = 50)]
        public string Email { get; set; }

        [SugarColumn(ColumnName = "phone_area_code", Length= 5)]
        public string PhoneAreaCode { get; set; }

        [SugarColumn(ColumnName = "phone", Length = 15)]
        public string Phone { get; set; }

        [SugarColumn(ColumnName = "account", Length = 50)]
        public string Account { get; set; } = string.Empty;

        /// <summary>
        /// Holds the password hash. The approval endpoint writes the hash here, so 100 characters
        /// must fit the hash format.
        /// </summary>
        [SugarColumn(ColumnName = "password", Length = 100)]
        public string Password { get; set; }

        [SugarColumn(ColumnName = "avatar", Length = 250)]
        public string Avatar { get; set; }

        /// <summary>
        /// 错误登陆时间
        /// </summary>
        [SugarColumn(ColumnName = "error_datetime")]
        public DateTime? ErrorDatetime { get; set; }

        /// <summary>
        /// 重置时间
        /// </summary>
        [SugarColumn(ColumnName = "unlock_datetime")]
        public DateTime? UnlockDatetime { get; set; }

        /// <summary>
        /// Nullable. It stays empty until a password update time is recorded.
        /// </summary>
        [SugarColumn(ColumnName = "password_update_datetime")]
        public DateTime? PasswordUpdateDatetime{ get; set; }

        /// <summary>
        /// Starts at 0 in both the C# default and the column default.
        /// </summary>
        [SugarColumn(ColumnName = "error_count", Length = 2, DefaultValue = "0")]
        public int ErrorCount { get; set; } = 0;

        /// <summary>
        /// The tinyint flags below are used as 0 or 1 integers, not as booleans.
        /// </summary>
        [SugarColumn(ColumnName = "is_super", ColumnDataType = "tinyint", Length = 1, DefaultValue = "0")]
        public int IsSuper { get; set; }

        /// <summary>
        /// Unlocked (0) unless set otherwise.
        /// </summary>
        [SugarColumn(ColumnName = "is_lock", ColumnDataType = "tinyint", Length = 1, DefaultValue = "0")]
        public int IsLock { get; set; } = 0;

        /// <summary>
        /// Starts at 0 through the column default only. The property itself has no initializer.
        /// </summary>
        [SugarColumn(ColumnName = "is_delete", ColumnDataType = "tinyint", Length = 1, DefaultValue = "0")]
        public int IsDelete { get; set; }

        /// <summary>
        /// Defaults to 1, but approval overwrites it with the parsed approval result, and a
        /// rejection stores that result too.
        /// </summary>
        [SugarColumn(ColumnName = "valid", ColumnDataType = "tinyint", Length = 1, DefaultValue = "1")]
        public int Valid { get; set; } = 1;
    }
}
