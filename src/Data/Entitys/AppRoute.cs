/*
 * Describes a route page by name, title, optional icon, route path and optional MenuId. Children
 * holds nested routes as a tree and starts null until it is set.
 */
using System.Collections.Generic;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// 路由页面
    /// </summary>
    public partial class AppRoute
    {
        public long Id { get; set; }
        public long? MenuId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string? Icon { get; set; }
        public string Route { get; set; } = string.Empty;

     
        public IEnumerable<AppRoute> Children { get; set; }
    }
}
