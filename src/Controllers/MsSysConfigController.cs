/*
 * Serves the inherited dataview API for MkSysConfigDv to authorized callers, adding nothing.
 */
using Microsoft.AspNetCore.Mvc;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Dataviews;

namespace BelraNo.Ms.Controllers;

[ApiDescriptionSettings(Order = 999)]
[MsAuthorize]
public class MsSysConfigController : DataviewApiController<MkSysConfigDv>
{
}
