using BelraNo.Ms.Data.Enums;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// 应用端菜单
    /// </summary>
    public partial class AppMenuItem
    {


    }
}
