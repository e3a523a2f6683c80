/*
 * Decides by IP and security type whether access or login is allowed. A match in the deny list
 * refuses at once. Otherwise an empty whitelist for that type admits every address, and a
 * non-empty one admits only the addresses listed in it.
 */
using BelraNo.DependencyInjection;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;
using SqlSugar;

namespace BelraNo.Ms.Services;

/// <summary>
/// IP访问控制：黑名单中该类型的IP被拒绝；白名单有该类型的记录时，只有其中的IP放行；否则都放行
/// </summary>
public class IpAccessControlServiceImpl(ISqlSugarClient db) : IIpAccessControlService, IScoped, IPrivateDependency
{
    public bool VerifyAccess(string ip) => Verify(MsSecurityTypeEnum.ACCESS, ip);

    public bool VerifyLogin(string ip) => Verify(MsSecurityTypeEnum.LOGIN, ip);

    public bool Verify(MsSecurityTypeEnum type, string ip)
    {
        if (db.Queryable<DenyAccessIpList>().Where(it => it.Type == type && it.IpAddress == ip).First() != null)
        {
            return false;
        }
        var whitelist = db.Queryable<AccessIpWhitelist>().Where(it => it.Type == type).Select(it => it.IpAddress).ToList();
        return whitelist.Count == 0 || whitelist.Contains(ip);
    }
}
