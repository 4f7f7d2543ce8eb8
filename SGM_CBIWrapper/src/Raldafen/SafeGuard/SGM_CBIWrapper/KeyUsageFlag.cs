/*
 * Flags for a certificate's key uses: each X.509 keyUsage bit number n maps to value 1 << n, and
 * Useless means no usage.
 */
using System;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    /*! 
     * states the intended usage of a certificates key pair
     **/
    [Flags]
    public enum KeyUsageFlag : int
    {
        Useless = 0,
        DecipherOnly = 1 << 8,
        EncipherOnly = 1 << 7,
        CRLSign = 1 << 6,
        KeyCertSign = 1 << 5,
        KeyAgreement = 1 << 4,
        DataEncipherment = 1 << 3,
        KeyEncipherment = 1 << 2,
        NonRepudiation = 1 << 1,
        DigitalSignature = 1 << 0,
    }
}
