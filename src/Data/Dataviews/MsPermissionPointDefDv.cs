/*
 * Dataview over permission point definitions with no fields beyond the entity's.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;

namespace BelraNo.Ms.Data.Dataviews
{
    [Dataview(Title = "权限点定义管理")]
    public class MsPermissionPointDefDv:MsPermissionPointDefEntity
    {

    }
}
