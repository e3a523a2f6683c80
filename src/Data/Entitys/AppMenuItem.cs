/*
 * Holds one application-side menu entry. UrlType marks Url as an in-site or external link, Type
 * gives the menu kind, and Title and Icon default to empty strings.
 */
using BelraNo.Ms.Data.Enums;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// 应用端菜单
    /// </summary>
    public partial class AppMenuItem
    {
        public long Id { get; set; }
        public long? Pid { get; set; }
        public long? RouteId { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Icon { get; set; } = string.Empty;
        public string? Url { get; set; }
        public MsMenuUrlTypeEnum UrlType { get; set; }
        public MsMenuTypeEnum Type { get; set; }
        public long Sort { get; set; }
    }
}
