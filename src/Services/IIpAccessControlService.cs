/*
 * Checks whether an IP may access the system or log in, either through a dedicated method or by
 * passing an MsSecurityTypeEnum.
 */
using BelraNo.Ms.Data.Enums;

namespace BelraNo.Ms.Services {
    public interface IIpAccessControlService {
        bool VerifyAccess(string ip);
        bool VerifyLogin(string ip);

        bool Verify(MsSecurityTypeEnum type, string ip);
    }
}
