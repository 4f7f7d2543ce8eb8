using System;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    /*! 
     * flags used within the CBIWPKCS7Export routine
     * \sa CBIWPKCS7Export
     **/
    [Flags]
    public enum PKCS7ExportFlag : short
    {
        EXPORT_BASE64 = 1,
    }

}
