namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    /*! flags for certificate/crl store creation
     **/
    public enum StoreCreationFlag : short
    {
        Temp = 1,       //!< indicates a temporary, short lived store
        Trusted = 2,    //!< indicates a trusted store; used for roots and crls
    }
}
