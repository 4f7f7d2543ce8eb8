/*
 * Adds certificate extension lookup: list extensions into a caller's ArrayList, then read one by
 * OID.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    public interface ICbiWrapperV2 : ICbiWrapper
    {

        uint CBIWCertGetExtensionList(uint cryptoHdl, [Out] ArrayList extList);

        uint CBIWCertGetExtension(uint cryptoHdl, string oid, out string description, out bool critical, out byte[] value);
    }
}
