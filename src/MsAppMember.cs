/*
 * Member profile for the app side: names, contact details, account and avatar, all as settable
 * strings.
 */
namespace BelraNo.Ms;

/// <summary>
/// 应用端成员信息
/// </summary>
public class MsAppMember : IAppMember
{
    public string Name { get; set; }
    public string NickName { get; set; }
    public string Email { get; set; }
    public string PhoneAreaCode { get; set; }
    public string Phone { get; set; }
    public string Account { get; set; }
    public string Avatar { get; set; }
}
