using System.Collections.Generic;
namespace BelraNo.Ms.Data.Entitys
{
    public partial class AppRole
    {
        /// <summary>
        /// Permission points granted through this role.
        /// </summary>
        public IEnumerable<AppPermissionPoint> PermissionPoints { get; set; }
    }
}
