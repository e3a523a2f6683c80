using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Vos;

namespace BelraNo.Ms.Services;

/// <summary>
/// 会员角色关系表服务接口
/// </summary>
public interface IMsMemberRoleService
{
   
    #region 会员角色关系管理接口
    /// <summary>
    /// 获取未拥有指定角色的会员列表（分页）
    /// </summary>
    /// <param name="nonRoleMemberPageListVo">角色ID及分页参数</param>
    /// <returns>会员列表和总记录数</returns>
    (List<MsMemberEntity>, int) NonRoleMemberPageList(NonRoleMemberPageListVo nonRoleMemberPageListVo);
    #endregion
}
