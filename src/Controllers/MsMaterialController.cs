/*
 * Exposes the shared dataview API endpoints for MkMaterialDv records, behind the MsAuthorize
 * check, and adds no actions of its own.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Dataviews;
using Microsoft.AspNetCore.Mvc;

namespace BelraNo.Ms.Controllers
{
    [ApiDescriptionSettings(Order = 999)]
    [MsAuthorize]
    public class MsMaterialController : DataviewApiController<MkMaterialDv>
    {
    }
}
