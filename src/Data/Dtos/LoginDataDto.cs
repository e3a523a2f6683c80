/*
 * Carries a member's account, contact, display and lock details as nullable fields for returning
 * login data.
 */
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Ms.Data.Dtos;

public class LoginDataDto
{
    public string? Account { get; set; }
    public string? Email { get; set; }
    public string? NickName { get; set; }
    public string? AvatarPath { get; set; }
    public string? UnlockDuration { get; set; }
    public bool? IsLock { get; set; }
}
