using System.Runtime.InteropServices;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    /*! 
     * represents an extension of the SGM_API_Certificate object
     * \sa ISGM_Certificate::Extensions
     **/
    public interface ISGM_CertificateExtension
    {

        #region Member Variables

        /*! 
         * property -- object identifier of the extension
         **/
        string Oid
        {
            get;
            set;
        }

        /*! 
         * property -- textual description of the extension
         **/
        string Description
        {
            get;
            set;
        }

        /*! 
         * property -- flag, wether the extension is marked critical
         **/
        bool Critical
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)] 
            set;
        }

        /*! 
         * binary representation of the extension
         **/
        byte[] Value
        {
            get;
            set;
        }


        #endregion Member Variables

    }
}
