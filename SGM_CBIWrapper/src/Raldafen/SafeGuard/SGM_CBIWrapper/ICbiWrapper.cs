/*
 * Declares a managed contract over a handle-based crypto API that covers stores, certificates,
 * CRLs, symmetric keys, hashes, slots, tokens and key stores, all named by uint handles. A handle
 * returned by one call, such as a store or certificate handle, is the input to later calls. Most
 * methods return a uint status and pass their results through out parameters or through Hashtable
 * and ArrayList objects that the caller supplies. Exports and data transforms come in pairs: one
 * overload returns a byte[] and reports the status in out err, and the other fills an ArrayList
 * and returns the status.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    /*! 
     * the interface represents the crypto embedment wrapper; the interface has been adopted from the original c-api document; refer
     * to the SGM cbi documentation to obtain detailed documentation and further information to the returned hash table key values
     **/
    public interface ICbiWrapper
    {
        #region Methods

        /*! 
         * initializes the crypto wrapper environment
         **/
        uint CBIWInitialize();

        /*! 
         * finalizes the crypto wrapper environment
         **/
        uint CBIWFinalize();

        /*! 
         * opens exisiting store; if flags is zero a new handle will be created
         **/
        uint CBIWStoreOpen(string strStoreName, uint flags, out uint ui32StoreHdl);

        /*! 
         * closes a handle - commits changes; the handle is now invalid
         **/
        uint CBIWStoreClose(uint storeHdl);

        /// <summary>
        /// The new store's handle comes back in ui32StoreHdl and can be passed as the storeHdl
        /// argument of the other store calls.
        /// </summary>
        uint CBIWStoreCreate(string strStoreName, uint flags, out uint ui32StoreHdl);

        /// <summary>
        /// Deletion takes a handle, not a name, so the store must be opened or created first.
        /// </summary>
        uint CBIWStoreDelete(uint storeHdl, uint flags);

        /// <summary>
        /// The certificate is passed as raw bytes, and its handle in this session comes back in
        /// ui32CertHdl.
        /// </summary>
        uint CBIWStoreAddCert(uint storeHdl, byte[] bCertBuffer, out uint ui32CertHdl);

        uint CBIWStoreAddCRL(uint storeHdl, byte[] bCrlBuffer);

        /// <summary>
        /// This takes a certificate handle, not a store handle.
        /// </summary>
        uint CBIWStoreDelCert(uint certHdl, uint flags);

        /// <summary>
        /// Two handles come back: an enumeration handle and a store handle, and both are handle
        /// kinds that CBIWFreeHandle is described as accepting.
        /// </summary>
        uint CBIWStoreEnumStores(uint flags, out uint ui32EnumHdl, out uint ui32StoreHdl);

        /// <summary>
        /// The caller creates the Hashtable and the method fills it. Because the parameter is
        /// neither out nor ref, the caller's reference cannot be replaced.
        /// </summary>
        uint CBIWStoreGetAttributes(uint storeHdl, [Out] Hashtable htStoreAttributes);

        /// <summary>
        /// The search criteria go in through htFindParams, and a certificate handle comes back in
        /// ui32CertHdl.
        /// </summary>
        uint CBIWStoreEnumCertificates(uint storeHdl, uint flags, [In] Hashtable htFindParams, out uint ui32CertHdl);

        uint CBIWPKCS12Import(uint storeHdl, byte[] bPKCS12BLOB, string strPassword, uint flags);

        uint CBIWPKCS7Import(uint storeHdl, byte[] bPKCS7BLOB, uint flags);

        /*! 
         * ui32CryptoHdl is the hdl from the enumeration or retrieval call
         **/
        uint CBIWFreeHandle(uint cryptoHdl);

        uint CBIWCertView(uint cryptoHdl, uint hCBIWndHdl);

        /// <summary>
        /// The verification time is passed by reference with [In]. The bit values of CertVerifyFlag
        /// are short, so they must be cast to this uint flags parameter.
        /// </summary>
        uint CBIWCertVerify(uint cryptoHdl, uint flags, [In] ref System.DateTime pDtTime);

        /// <summary>
        /// The byte[] return value carries the data, so the status is reported through err instead.
        /// </summary>
        byte[] CBIWPKCS12Export(uint storeHdl, string strPassword, uint flags, out uint err);

        /// <summary>
        /// The blob is written into the ArrayList that the caller supplies, and the status is
        /// returned.
        /// </summary>
        uint CBIWPKCS12Export(uint storeHdl, ArrayList pPKCS12BLOB, string strPassword, uint flags);

        byte[] CBIWPKCS7Export(uint cryptoHdl, uint flags, out uint err);

        uint CBIWPKCS7Export(uint cryptoHdl, ArrayList pPKCS7BLOB, uint flags);

        uint CBIWCertImportFromToken(uint storeHdl);

        uint CBIWCertExportToToken(uint cryptoHdl, uint slotId);

        /// <summary>
        /// Move and copy both take a certificate handle and a target store handle.
        /// </summary>
        uint CBIWCertMove(uint cryptoHdl, uint storeHdl);

        uint CBIWCertCopy(uint cryptoHdl, uint storeHdl);

        uint CBIWCertGetIntendedKeyUsage(uint cryptoHdl, out uint ui32KeyUsage);

        uint CBIWCertGetAttributes(uint cryptoHdl, [Out] Hashtable htCertAttributes);

        uint CBIWCertCreate([In] Hashtable htCertParams, uint storeHdl, out uint ui32CertHdl);

        uint CBIWCertGetSlotId(uint cryptoHdl, out uint ui32SlotId);

        /// <summary>
        /// The CRL handle returned here is used by CBIWCRLAddCertificate and then by
        /// CBIWCRLFinalize, so the calls follow that order.
        /// </summary>
        uint CBIWCRLCreate(uint caCryptoHdl, uint flags, [In] ref DateTime dtNextUpdate, out uint ui32CrlHdl);

        uint CBIWCRLAddCertificate(uint crlHdl, uint certHdl, uint revocReason);

        byte[] CBIWCRLFinalize(uint crlHdl, out uint err);

        uint CBIWCRLFinalize(uint crlHdl, ArrayList pCrlBlob);

        uint CBIWGetMaxDataLength(uint ulCryptoHdl, out uint iMaxLen);

        /// <summary>
        /// Encrypt, decrypt and recrypt all take the same arguments: a handle, a reserved value, an
        /// int fFinal and the input bytes.
        /// </summary>
        byte[] CBIWEncrypt(uint ulCryptoHdl, uint ulReserved, int fFinal, byte[] bPlainData, out uint err);

        uint CBIWEncrypt(uint ulCryptoHdl, uint ulReserved, int fFinal, byte[] bPlainData, ArrayList pEncData);

        byte[] CBIWDecrypt(uint ulCryptoHdl, uint ulReserved, int fFinal, byte[] bEncData, out uint err);

        uint CBIWDecrypt(uint ulCryptoHdl, uint ulReserved, int fFinal, byte[] bEncData, ArrayList pPlainData);

        /// <summary>
        /// Recrypt takes a separate source handle and destination handle.
        /// </summary>
        byte[] CBIWRecrypt(uint srcHdl, uint dstHdl, uint ulReserved, int fFinal, byte[] bSrcData, out uint err);

        uint CBIWRecrypt(uint srcHdl, uint dstHdl, uint ulReserved, int fFinal, byte[] bSrcData, ArrayList pDstData);

        uint CBIWSymKeyGen(Hashtable htSymKeyParams, out uint cryptoHdl);

        uint CBIWSymSetIV(uint ulCryptoHdl, byte[] bIV);

        uint CBIWSymSetMode(uint hdl, uint mode);

        uint CBIWSymSetPaddingMode(uint cryptoHdl, uint mode);

        uint CBIWSymGetBlockLength(uint ulCryptoHdl, out uint iBlockLen);

        /// <summary>
        /// The key blob is imported under the key-encryption handle ulCryptoHdlKek, and the new
        /// handle comes back in iCryptoHdl.
        /// </summary>
        uint CBIWSymKeyImport(uint ulFormat, uint ulCryptoHdlKek, byte[] bKeyBlob, out uint iCryptoHdl);

        byte[] CBIWSymKeyExport(uint ulFormat, uint ulCryptoHdlKek, uint ulCryptoHdl, out uint err);

        uint CBIWSymKeyExport(uint ulFormat, uint ulCryptoHdlKek, uint ulCryptoHdl, ArrayList pKeyBlob);

        uint CBIWSymDuplicateKey(uint ulCryptoHdl, out uint iDupHdl);

        uint CBIWAlgEnumAlgorithms(uint flags, out uint ui32EnumHdl, [Out] Hashtable htAlgAttributes);

        uint CBIWHashCreate(uint algId, byte[] bHashKey, out uint hashHdl);

        /// <summary>
        /// This variant takes a crypto handle where CBIWHashCreate takes raw key bytes.
        /// </summary>
        uint CBIWHashCreateEx(uint algId, uint ulCryptoHdl, out uint hashHdl);

        uint CBIWHashData(uint ulHashHdl, byte[] bData);

        /// <summary>
        /// The caller allocates bHash, because an array parameter cannot be resized through this
        /// signature. CBIWHashGetLength reports a length for the same handle.
        /// </summary>
        uint CBIWHashFinalize(uint ulHashHdl, byte[] bHash, out uint iHashLen);
        
        uint CBIWHashGetLength(uint ulHashHdl, out uint iHashLen);
                                                               
        /// <summary>
        /// The caller also allocates bSignature, and iSigLen reports the signature length.
        /// </summary>
        uint CBIWHashSign(uint hashHdl, uint cryptoHdl, byte[] bSignature, out uint iSigLen);
                                                                                        
        uint CBIWHashVerify(uint hashHdl, uint cryptoHdl, byte[] bSignature);
                                                                        
        /// <summary>
        /// Random bytes are written into the array that the caller supplies.
        /// </summary>
        uint CBIWRNDGet(byte[] bRND);
                                                                            
        /// <summary>
        /// fTokenPresent is marshalled as a one-byte bool, and the slot list is written into
        /// arrSlotList.
        /// </summary>
        uint CBIWSlotGetList([MarshalAs(UnmanagedType.U1)] bool fTokenPresent, ArrayList arrSlotList);

        uint CBIWSlotGetInfo(uint slotId, [Out] Hashtable htSlotInfo);

        uint CBIWSlotWaitForEventAt(uint slotId, uint eventId, [Out] uint timeout);

        uint CBIWSlotWaitForEvent(uint eventId, uint timeout, out uint slotId);

        /// <summary>
        /// The out bool here has no MarshalAs attribute, unlike fTokenPresent.
        /// </summary>
        uint CBIWSlotTokenPresent(uint ulSlotId, out bool fIsPresent);

        uint CBIWTokenGetInfo(uint slotId, [Out] Hashtable htTokenInfo);

        uint CBIWTokenPinPresented(uint slotId, out uint iLoggedOnUser);

        uint CBIWTokenInitPin(uint slotId, string strSoPin, string strUserPin);

        uint CBIWTokenInit(uint slotId, string strSoPin, string strLabel);

        uint CBIWTokenSetPin(uint slotId, uint userType, string strOldPin, string strNewPin);

        uint CBIWTokenBlockPin(uint slotId);
                                                                                    
        /// <summary>
        /// PINs are passed as plain managed strings.
        /// </summary>
        uint CBIWTokenLogin(uint slotId, uint userType, string strPin);
                                                                                
        uint CBIWTokenLogout(uint slotId);
                                                                                        
        uint CBIWTokenGetObjectValue(uint slotId, string strLabel, [Out] Hashtable htTokenData);
                                                                 
        uint CBIWTokenSetObjectValue(uint slotId, string strLabel, byte[] data);

        /// <summary>
        /// This overload takes the data as an ArrayList instead of a byte[]; CBIWTokenCreateObject
        /// offers the same pair.
        /// </summary>
        uint CBIWTokenSetObjectValue(uint slotId, string strLabel, ArrayList data);

        uint CBIWTokenEraseObjectValue(uint slotId, string strLabel);

        uint CBIWTokenCreateObject(uint slotId, string strLabel, byte[] data, uint ulFlags);

        uint CBIWTokenCreateObject(uint slotId, string strLabel, ArrayList data, uint ulFlags);

        uint CBIWTokenDestroyObject(uint slotId, string strLabel);

        /// <summary>
        /// A key store is opened against a certificate handle, and the same kind of handle is
        /// passed again to CBIWKeyStoreReload.
        /// </summary>
        uint CBIWKeyStoreOpen(string strStoreName, uint certHdl, out uint iKsHdl);

        uint CBIWKeyStoreClose(uint ulKsHdl);
                                                                                
        uint CBIWKeyStoreGetKey(uint ulKsHdl, string strKeyName, out uint iKeyHdl);

        /// <summary>
        /// Key names that match keyWildcard come back one at a time through keyName.
        /// </summary>
        uint CBIWKeyStoreEnumKey(uint ksHdl, uint flags, string keyWildcard, out string keyName);

        uint CBIWKeyStoreReload(uint ksHdl, uint certHdl);

        uint CBIWKeyStoreSendKey(uint ksHdl, string keyName, string keyGUID, byte[] pbSKH);

        uint CBIWKeyStoreRemoveKey(uint ksHdl, string keyName);

        /// <summary>
        /// CBIWKeyStoreGetKeyName and CBIWKeyStoreGetKeyGUID map a key's name to its GUID and back
        /// within one key store handle.
        /// </summary>
        uint CBIWKeyStoreGetKeyName(uint ksHdl, string strKeyGUID, out string keyName);

        uint CBIWKeyStoreGetKeyGUID(uint ksHdl, string strKeyName, out string keyGUID);


        /// <summary>
        /// SetCodePage is the only member here that returns nothing.
        /// </summary>
        void SetCodePage(int iCodePage);
        #endregion
    }
}
