/*
 * Defines the authorization bundle returned for a logged-in member, holding roles, routes, menus
 * and permission points, which GetLoginInfo returns. It also defines IAppMember, the set of a
 * member's profile fields.
 */
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Ms
{
    public interface IAppAuthResult
    {

        IEnumerable<AppRole> Roles { get; set; }
        IEnumerable<AppRoute> Routes { get; set; }
        IEnumerable<AppMenuItem> Menus { get; set; }

        IEnumerable<AppPermissionPoint> PermissionPoints { get; set; }
    }

    public interface IAppMember
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Email { get; set; }
        string PhoneAreaCode { get; set; }
        string Phone { get; set; }
        string Account { get; set; }
        string Avatar { get; set; }
    }

}
