/*
 * Exposes the shared dataview API endpoints for MsMenuDv menu records, behind the MsAuthorize
 * check, and adds no actions of its own.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Dataviews;
using BelraNo.UnifyResult;
using Microsoft.AspNetCore.Mvc;

namespace BelraNo.Ms.Controllers
{
    [ApiDescriptionSettings(Order = 999)]
    [MsAuthorize]
    public class MsMenuController : DataviewApiController<MsMenuDv>
    {
    }
}
