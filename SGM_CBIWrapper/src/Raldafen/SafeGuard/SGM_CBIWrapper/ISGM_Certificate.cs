using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    /*! 
     * \brief the interface represents a certificate within a crypto wrapper session
     **/
    public interface ISGM_Certificate
    {
        #region Member Variables

        /*! 
         * property, "read only", pkcs7 representation of the certificat as a binary blob
         **/
        byte[] P7Blob
        {
            get;
        }

        /*! 
         * handle of the certificate within the current crypto session
         **/
        uint KeyHandle
        {
            get;
        }

        /*! 
         * property, "read only",certificate subject
         **/
        string Subject
        {
            get;
        }


        /*! 
         * property, "read only",    certificate issuer
         **/
        string Issuer
        {
            get;
        }

        /*!
         * property, "read only", certificate serial number
         **/
        string Serial
        {
            get;
        }

        /*! 
         * property, "read only", start time, since this certificate is valid
         **/
        ValueType StartTime
        {
            get;
        }

        /*! 
         * property, "read only", end time, until this certificate is valid
         **/
        ValueType EndTime
        {
            get;
        }

        /*! 
         *  property, "read only", e.g., sign, decrypt, ...
         **/
        KeyUsageFlag KeyUsage
        {
            get;
        }

        /*! 
         * property, "read only", flag, true, if the certificate could be used as a ca cert
         **/
        bool IsCaCert
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        /*! 
         * property, "read only", flag, true, if the certificate has a private key; only true for certificates on a token
         **/
        bool HasPrivateKey
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        /*!
         * property, "read only", extracted common name out of the subject of the certificate
         **/
        string CommonName
        {
            get;
        }

        /*! 
         * property, "read only", string represantation of the certificate; equal to what "certutil -dump mycert.cer" would show you
         **/
        string CertificateString
        {
            get;
        }


        /*! 
         * property, "read only", list of certificate extensions
         **/
        List<ISGM_CertificateExtension> Extensions
        {
            get;
        }

        #endregion


        #region Methods

        /*! 
         * verify the current certificate
         \sa CertVerifyFlag
         **/
        uint Verify(CertVerifyFlag flags);

        /*! 
         * verify the current certificate, except check the validity time
         * \sa CertVerifyFlag
         * \param flags -- additional verification flags
         * \param verifyTime -- point in time for which the certificate has to be valid
         **/
        uint Verify(CertVerifyFlag flags, ref System.DateTime verifyTime);

        /*! 
         * convert a certificate into a binary pkcs7 blob
         **/
        uint PKCS7Export(ref byte[] pkcs7Blob, PKCS7ExportFlag flags);



        /*! 
         * export an (X.509) certificate into a token 
         **/
        uint ExportToToken(uint slotId);

        /*! 
         * determine up to which the usages the current certificate is intended to,
         * that is, query for all the usages, which are specified by the EKU exceptions
         * (ExtendedKeyUsage), as well as, the intended called from the key usage bits
         **/
        uint GetIntendedKeyUsage(out KeyUsageFlag keyUsage);

        /*! 
         * retrieve the slot id of the certificate; currently, we don't support the handling of Smart Cars within the SGMListener, certificates have to be available on the
         * PCSC Smart Card slot of the token
         **/
        uint GetSlotId(out uint slotId);

        #endregion
    }
}
