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
        DecipherOnly = (int) (1 << 8),
        EncipherOnly = (int) (1 << 7),
        CRLSign = (int) (1 << 6),
        KeyCertSign = (int) (1 << 5),
        KeyAgreement = (int) (1 << 4),
        DataEncipherment = (int) (1 << 3),
        KeyEncipherment = (int) (1 << 2),
        NonRepudiation = (int) (1 << 1),
        DigitalSignature = (int) (1 << 0),
    }
}
