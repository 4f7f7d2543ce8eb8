using System.Collections;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    public interface ICbiWrapperV4 : ICbiWrapperV3
    {
        /*! 
         * generate a symmetric key; the transfer is restricted to a single machine.....
         * \param htSymKeyParams -- key params; allowed key-value pair is "TRANS_TO_ID" = uint unlimited transfer / 0 to transfer the key to my self
         * \param cryptoHdl -- handle of created key
         **/
        uint CBIWSymKeyGenEx(Hashtable htSymKeyParams, out uint cryptoHdl);
        
    }
}
