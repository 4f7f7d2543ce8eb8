using System.Collections;
using System.Runtime.InteropServices;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    public interface ICbiWrapperV3 : ICbiWrapperV2
    {
        /*! 
         * get key attributes if they are known
         * \param cryptoHdl -- handle of crypto object
         * \param htKeyAttributes -- key attributes; the same keys as in init routine
         **/
        uint CBIWSymGetKeyAttributes(uint cryptoHdl, [Out] Hashtable htKeyAttributes);
    }
}
