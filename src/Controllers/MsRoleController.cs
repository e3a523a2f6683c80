/*
 * Serves the inherited dataview API for MsRoleDv to authorized callers, adding nothing.
 */
using Microsoft.AspNetCore.Mvc;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Dataviews;

namespace BelraNo.Ms.Controllers;

[ApiDescriptionSettings(Order = 999)]
[MsAuthorize]
public class MsRoleController : DataviewApiController<MsRoleDv>
{
}
