/*
 * Holds an application-side role by id, name and description, together with the permission points
 * granted to it; PermissionPoints starts null.
 */
using System.Collections.Generic;
namespace BelraNo.Ms.Data.Entitys
{
    public partial class AppRole
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Desc { get; set; } = string.Empty;

        public IEnumerable<AppPermissionPoint> PermissionPoints { get; set; }
    }
}
