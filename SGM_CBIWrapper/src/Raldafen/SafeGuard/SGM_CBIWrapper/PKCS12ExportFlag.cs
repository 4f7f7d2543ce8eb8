using System;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    /*! flags used within the CBIWPKCS12Export routine
    * \sa CBIWPKCS12Export
    **/
    [Flags]
    public enum PKCS12ExportFlag : short
    {
        EXPORT_BASE64 = 8,
        EXPORT_PRIVK = 1,
    }

}
