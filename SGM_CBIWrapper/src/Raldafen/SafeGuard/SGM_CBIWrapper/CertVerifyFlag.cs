using System;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    /*! flags used within the CBIWCertVerify routine
     **/
    [Flags]
    public enum CertVerifyFlag : short
    {
        DEFAULT = 0,
        ONLINE_CRYPTOCHECK = 1,         //!< perform check crypto hard-/softwarewise
        ONLINE_IDENTITYCHECK = 2,       //!< perform check identity-wise
        ONLINE_BOTH = 4,                //!< perform check crypto hard-/softwarewise and identity-wise
        OFFLINE_VALIDITY_CHECK = 8,     //!< perform check validity-period wise
        OFFLINE_EXTENSION_CHECK = 16,   //!< perform check extensions
        OFFLINE_IDENTITY_CHECK = 32,    //!< do not perform check crypto hard-/softwarewise
        OFFLINE_ALL_CHECKS = 2047,      //!<< perform check validity-period wise, extensions, do not perform check crypto hard-/softwarewise
    }
}
