/*
 * Paging query input carrying the role ID whose holders are excluded.
 */
using BelraNo.Dataview;

namespace BelraNo.Ms.Data.Vos;

public class NonRoleMemberPageListVo : QueryPageListVo
{
    public string RoleId { get; set; } = string.Empty;
}
