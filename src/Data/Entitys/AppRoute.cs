using System.Collections.Generic;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// 路由页面
    /// </summary>
    public partial class AppRoute
    {

     
        /// <summary>
        /// Nested routes; the route list is a tree.
        /// </summary>
        public IEnumerable<AppRoute> Children { get; set; }
    }
}
