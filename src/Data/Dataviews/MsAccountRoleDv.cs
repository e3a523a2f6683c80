using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 成员角色管理(MsAccountRoleDv)视图定义
/// </summary>
[Dataview(Title = "成员角色管理")]
public class MsAccountRoleDv:MsAccountRole
{
    /// <summary>
    /// 所属成员
    /// </summary>
    [Navigate(NavigateType.OneToOne,nameof(AccountId))]
    public MsAccount Member { get; set; }

}
