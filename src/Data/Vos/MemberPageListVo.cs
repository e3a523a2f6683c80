/*
 * Extends the paged query input with an optional list of role ids to exclude.
 */
using BelraNo.Dataview;

namespace BelraNo.Ms.Data.Vos;


public class MemberPageListVo : QueryPageListVo
{
    public List<long>? ExcludeRoleIds { get; set; }
}
