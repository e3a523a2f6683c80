/*
 * Returns the notification types held in Notify.Types at GET notification/types to authorized
 * callers; it has no other actions.
 */
using Microsoft.AspNetCore.Mvc;
using BelraNo.Ms.Notification;
using BelraNo.Ms.Notification.Data;

namespace BelraNo.Ms.Controllers;

[MsAuthorize]
[Route("notification/")]
public class NotificationController : ControllerBase
{
  [Route("types")]
  [HttpGet]
  public virtual List<NotificationTypeItem> ProcessorTypes()
  {
    return Notify.Types;
  }
}
