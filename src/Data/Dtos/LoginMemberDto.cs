/*
 * Groups a logged-in member with the roles, routes, menus and permission point definitions that go
 * with it; every property must be set when the object is created.
 */
using System.Collections.Generic;
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Ms.Data.Dtos;

public class LoginMemberDto
{
    public required MsMemberEntity Member { get; set; }
    public required IEnumerable<MsRoleEntity> Roles { get; set; }
    public required IEnumerable<MsRouteEntity> Routes { get; set; }
    public required IEnumerable<MsMenuEntity> Menus { get; set; }
    public required IEnumerable<MsPermissionPointDefEntity> PermissionPoints { get; set; }
}
