/*
 * Dataview over member-role link rows that also loads the linked member record.
 */
using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using SqlSugar;

namespace BelraNo.Ms.Data.Dataviews
{
    [Dataview(Title = "成员角色管理")]
    public class MsMemberRoleDv: MsMemberRoleEntity
    {
        /// <summary>
        /// The one-to-one navigation resolves Member from this row's MemberId.
        /// </summary>
        [Navigate(NavigateType.OneToOne, nameof(MsMemberRoleEntity.MemberId))]
        public MsMemberEntity Member { get; set; }
    }
}
