/*
 * Exposes the native sgmcbin.dll crypto and smart-card library to managed code as an ICbiWrapperV4
 * implementation, covering certificate stores, CRLs, symmetric keys, hashes, random bytes, token
 * slots and key stores. Each public CBIW method forwards to a private P/Invoke entry point and
 * returns the native uint status unchanged, so callers must check that value rather than expect
 * exceptions. Byte arrays are pinned with GCHandle for the length of one native call, and the
 * protected helpers copy between raw native buffers and ArrayList or byte[] storage. Handles for
 * stores, certificates, keys, hashes and CRLs are plain uint values produced and owned by the
 * native side, and this class keeps none of them. CBIWInitialize is the only member that calls
 * CBIInitialize, and it first checks that the calling assembly has the same public key token as
 * this one.
 */
namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds no instance fields, so every instance behaves the same and all state lives in the
    /// native library; the public methods are virtual, so a subclass can replace any single call,
    /// for example to log it or return canned status codes.
    /// </summary>
    public class SGM_CBIWrapper : ICbiWrapperV4
    {
        /// <summary>
        /// Object identifiers of the PKCS#1 RSA signature algorithms with the named digest; they
        /// are static fields, not const, so any code can reassign them at run time.
        /// </summary>
        public static string cAlgOid_MD5 = "1.2.840.113549.1.1.4";
        public static string cAlgOid_SHA1 = "1.2.840.113549.1.1.5";
        public static string cAlgOid_SHA256 = "1.2.840.113549.1.1.11";
        public static string cAlgOid_SHA384 = "1.2.840.113549.1.1.12";
        public static string cAlgOid_SHA512 = "1.2.840.113549.1.1.13";
        public static string cAlgOid_SHA224 = "1.2.840.113549.1.1.14";
        /// <summary>
        /// Algorithm ids for the native calls: the symmetric ciphers use values 0x2xxxx, the RSA
        /// ids 0x1xxxx and the digests and HMACs 0x3xxxx, and a sized variant keeps the low three
        /// hex digits of its base id, so AES 0x20001, AES128 0x29001 and AES256 0x2A001 all end in
        /// 001.
        /// </summary>
        public const uint cAlgId_3DES = 0x20003;
        public const uint cAlgId_3DES_192 = 0x29003;
        public const uint cAlgId_AES = 0x20001;
        public const uint cAlgId_AES128 = 0x29001;
        public const uint cAlgId_AES128_CBC_UIV = 0x2D001;
        public const uint cAlgId_AES256 = 0x2A001;
        public const uint cAlgId_AES256_CBC_UIV = 0x2E001;
        public const uint cAlgId_BLOWFISH = 0x20006;
        public const uint cAlgId_BLOWFISH_16_128 = 0x29006;
        public const uint cAlgId_BLOWFISH_16_256 = 0x2A006;
        public const uint cAlgId_BLOWFISH_8 = 0x20008;
        public const uint cAlgId_BLOWFISH_8_128 = 0x29008;
        public const uint cAlgId_BLOWFISH_8_256 = 0x2A008;
        public const uint cAlgId_DES = 0x20002;
        /// <summary>
        /// The HMAC ids use 0x301xx, which keeps them apart from the plain digest ids 0x30001 to
        /// 0x30006 in the same 0x3xxxx range.
        /// </summary>
        public const uint cAlgId_HMAC_SHA1 = 0x30101;
        public const uint cAlgId_HMAC_SHA256 = 0x30102;
        public const uint cAlgId_HMAC_SHA384 = 0x30103;
        public const uint cAlgId_HMAC_SHA512 = 0x30104;
        public const uint cAlgId_IDEA = 0x20004;
        public const uint cAlgId_IDEA_128 = 0x29004;
        public const uint cAlgId_MD2 = 0x30006;
        public const uint cAlgId_MD5 = 0x30001;
        /// <summary>
        /// Zero is kept for "no algorithm", so a default-initialised uint reads as none.
        /// </summary>
        public const uint cAlgId_None = 0;
        public const uint cAlgId_RC4 = 0x20007;
        public const uint cAlgId_RIJNDAEL_256 = 0x20009;
        public const uint cAlgId_RIJNDAEL_256_256 = 0x29009;
        public const uint cAlgId_RSA = 0x10001;
        public const uint cAlgId_RSA_PRI = 0x10002;
        public const uint cAlgId_SHA1 = 0x30002;
        public const uint cAlgId_SHA256 = 0x30003;
        public const uint cAlgId_SHA384 = 0x30004;
        public const uint cAlgId_SHA512 = 0x30005;
        public const uint cAlgId_XOR = 0x20005;
        public const uint cCBI_FIRST = 1;
        public const uint cCBI_NEXT = 2;
        /// <summary>
        /// Certificate private-key flags are single bits that combine with OR; an exportable,
        /// persistent key gives 1 | 4 = 5.
        /// </summary>
        public const uint cCert_PrivKeyExportable = 1;
        public const uint cCert_PrivKeyOnToken = 2;
        public const uint cCert_PrivKeyPersistent = 4;
        /// <summary>
        /// Store creation and deletion values; Temp and Trusted are separate bits, so both together
        /// give 3.
        /// </summary>
        public const uint cCertStoreCreation_Temp = 1;
        public const uint cCertStoreCreation_Trusted = 2;
        public const uint cCertStoreDeletion_AllForced = 1;
        public const uint cCertType_NoType = 0;
        public const uint cCertType_X509 = 1;
        /// <summary>
        /// Revocation reasons numbered 0 to 7; one of them goes in the revocReason argument of
        /// CBIWCRLAddCertificate, and they are plain values, not bits to combine.
        /// </summary>
        public const uint cCrlRevoc_AffiliationChanged = 3;
        public const uint cCrlRevoc_CaComprise = 2;
        public const uint cCrlRevoc_CertificateHold = 6;
        public const uint cCrlRevoc_CessationOfOperation = 5;
        public const uint cCrlRevoc_KeyComprise = 1;
        public const uint cCrlRevoc_RemoveFromCrl = 7;
        public const uint cCrlRevoc_Superseded = 4;
        public const uint cCrlRevoc_Unspecified = 0;
        /// <summary>
        /// Event values 0, 1 and 2 are plain numbers, so compare them for equality; TokenRemoved is
        /// 0, and an unset uint therefore means removal.
        /// </summary>
        public const uint cEvent_NewTokenInserted = 2;
        public const uint cEvent_TokenInserted = 1;
        public const uint cEvent_TokenRemoved = 0;
        public static int initCounter = 0;
        /// <summary>
        /// Key usage bits combine with OR; DigitalSignature | NonRepudiation | KeyEncipherment
        /// gives 1 | 2 | 4 = 7, and Useless is 0 with no bit set.
        /// </summary>
        public const uint cKeyUsage_CRLSign = 0x40;
        public const uint cKeyUsage_DataEncipherment = 8;
        public const uint cKeyUsage_DecipherOnly = 0x100;
        public const uint cKeyUsage_DigitalSignature = 1;
        public const uint cKeyUsage_EncipherOnly = 0x80;
        public const uint cKeyUsage_KeyAgreement = 0x10;
        public const uint cKeyUsage_KeyCertSign = 0x20;
        public const uint cKeyUsage_KeyEncipherment = 4;
        public const uint cKeyUsage_NonRepudiation = 2;
        public const uint cKeyUsage_Useless = 0;
        /// <summary>
        /// Object creation flags sit in the high byte, so a private, modifiable object uses
        /// 0x1000000 | 0x2000000 = 0x3000000 without touching the low bits.
        /// </summary>
        public const uint cObjectCreation_Modifiable = 0x2000000;
        public const uint cObjectCreation_Private = 0x1000000;
        public const uint cP12_ExportPrivKey = 1;
        /// <summary>
        /// Slot capability bits; a slot reporting 3 has a token present (1) in a removable device
        /// (2).
        /// </summary>
        public const uint cSlotCapability_HwSlot = 4;
        public const uint cSlotCapability_RemovableDevice = 2;
        public const uint cSlotCapability_TokenPresent = 1;
        /// <summary>
        /// Symmetric key flags are separate bits, so a random, exportable key uses 2 | 4 = 6.
        /// </summary>
        public const uint cSymKey_Exportable = 4;
        public const uint cSymKey_Pkcs5 = 1;
        public const uint cSymKey_Rnd = 2;
        /// <summary>
        /// Key formats are consecutive values 0 to 2, not bits.
        /// </summary>
        public const uint cSymKeyFormat_0 = 0;
        public const uint cSymKeyFormat_1 = 1;
        public const uint cSymKeyFormat_2 = 2;
        /// <summary>
        /// Each cipher mode is a distinct bit from ECB 1 up to CBC_UIV 0x400, with None as 0; CBC
        /// with MAC would be 2 | 0x10 = 0x12 if the native side accepts combined modes.
        /// </summary>
        public const uint cSymMode_CBC = 2;
        public const uint cSymMode_CBC_UIV = 0x400;
        public const uint cSymMode_CFB = 8;
        public const uint cSymMode_ECB = 1;
        public const uint cSymMode_LRW_1024 = 0x40;
        public const uint cSymMode_LRW_2048 = 0x80;
        public const uint cSymMode_LRW_4096 = 0x100;
        public const uint cSymMode_LRW_512 = 0x20;
        public const uint cSymMode_MAC = 0x10;
        public const uint cSymMode_None = 0;
        public const uint cSymMode_OFB = 4;
        public const uint cSymMode_OLDMAC = 0x200;
        /// <summary>
        /// Token info bits; a token flag value of 0x1C has TokenInitialized (0x10),
        /// UserPinInitialized (8) and LoginRequired (4) set.
        /// </summary>
        public const uint cTokenInfo_AuthPath = 0x100;
        public const uint cTokenInfo_LoginRequired = 4;
        public const uint cTokenInfo_RNG = 1;
        public const uint cTokenInfo_TokenInitialized = 0x10;
        public const uint cTokenInfo_UserPinInitialized = 8;
        public const uint cTokenInfo_WriteProtected = 2;
        /// <summary>
        /// User types are numbered so that SO is 0 and None is 2, so a default-initialised uint
        /// selects the security officer, not "none".
        /// </summary>
        public const uint cUserType_None = 2;
        public const uint cUserType_SO = 0;
        public const uint cUserType_User = 1;
        /// <summary>
        /// Name strings for certificate attribute entries; several of them, such as "AlgObjectId",
        /// "CertType" and "KeyUsage", have the same text as the CertCreateParam names, so the text
        /// alone does not tell the groups apart.
        /// </summary>
        public const string CertAttributes_AlgObjectId = "AlgObjectId";
        public const string CertAttributes_CertBlob = "CertBlob";
        public const string CertAttributes_CertType = "CertType";
        public const string CertAttributes_CommonName = "CommonName";
        public const string CertAttributes_EndTime = "EndTime";
        public const string CertAttributes_HasPrivKey = "HasPrivKey";
        public const string CertAttributes_IsCACert = "IsCACert";
        public const string CertAttributes_Issuer = "Issuer";
        public const string CertAttributes_KeyUsage = "KeyUsage";
        public const string CertAttributes_ModLength = "ModLength";
        public const string CertAttributes_SerialNumber = "SerialNumber";
        public const string CertAttributes_StartTime = "StartTime";
        public const string CertAttributes_Subject = "Subject";
        /// <summary>
        /// Name strings for certificate creation parameters; these are const, so their text is
        /// compiled into any calling assembly.
        /// </summary>
        public const string CertCreateParam_AlgObjectId = "AlgObjectId";
        public const string CertCreateParam_CaCert = "CaCert";
        public const string CertCreateParam_CertExtCritical = "CertExtCritical";
        public const string CertCreateParam_CertExtension = "CertExtension";
        public const string CertCreateParam_CertExtExtension = "CertExtExtension";
        public const string CertCreateParam_CertExtObjId = "CertExtObjId";
        public const string CertCreateParam_CertType = "CertType";
        public const string CertCreateParam_EndTime = "EndTime";
        public const string CertCreateParam_Flags = "Flags";
        public const string CertCreateParam_Key = "Key";
        public const string CertCreateParam_KeyLength = "KeyLength";
        public const string CertCreateParam_KeyUsage = "KeyUsage";
        public const string CertCreateParam_SelfSigned = "SelfSigned";
        public const string CertCreateParam_SerialNumber = "SerialNumber";
        public const string CertCreateParam_SlotId = "SlotId";
        public const string CertCreateParam_StartTime = "StartTime";
        public const string CertCreateParam_Subject = "Subject";
        /// <summary>
        /// Certificate store names; unlike the const names around them these are static fields that
        /// any code can reassign.
        /// </summary>
        public static string cStoreAddressBook = "Addressbook";
        public static string cStoreMy = "MY";
        public static string cStoreLANVANIASystem = "LANVANIASystem";
        public static string cStoreTrustedRoot = "Trusted Root";
        /// <summary>
        /// Name strings for certificate search parameters; "Flags", "KeyUsage", "Issuer" and
        /// "Subject" repeat text used by the other groups.
        /// </summary>
        public const string FindParams_Flags = "Flags";
        public const string FindParams_Issuer = "Issuer";
        public const string FindParams_KeyUsage = "KeyUsage";
        public const string FindParams_SerialNumber = "SerialNumber";
        public const string FindParams_Subject = "Subject";
        /// <summary>
        /// Name strings for slot information entries.
        /// </summary>
        public const string SlotInfo_Description = "Description";
        public const string SlotInfo_FWMajorVer = "FWMajorVer";
        public const string SlotInfo_FWMinorVer = "FWMinorVer";
        public const string SlotInfo_Flags = "Flags";
        public const string SlotInfo_HWMajorVer = "HWMajorVer";
        public const string SlotInfo_HWMinorVer = "HWMinorVer";
        public const string SlotInfo_Manufacturer = "Manufacturer";
        /// <summary>
        /// Name strings for store attribute entries.
        /// </summary>
        public const string StoreGetAttributes_ReadOnly = "ReadOnly";
        public const string StoreGetAttributes_StoreName = "StoreName";
        public const string StoreGetAttributes_Trusted = "Trusted";
        /// <summary>
        /// Name strings for symmetric key attribute entries.
        /// </summary>
        public const string SymGetKeyAttributes_AlgId = "AlgId";
        public const string SymGetKeyAttributes_BlockLen = "BlockLen";
        public const string SymGetKeyAttributes_Exportable = "Exportable";
        public const string SymGetKeyAttributes_Flags = "Flags";
        public const string SymGetKeyAttributes_KeyLen = "KeyLen";
        /// <summary>
        /// Name strings for symmetric key generation parameters, covering plain, salted and
        /// password-based generation.
        /// </summary>
        public const string SymKeyGen_AlgId = "AlgId";
        public const string SymKeyGen_BlockLen = "BlockLen";
        public const string SymKeyGen_Flags = "Flags";
        public const string SymKeyGen_KeyLen = "KeyLen";
        public const string SymKeyGen_PasswordLen = "PasswordLen";
        public const string SymKeyGen_PKCS5Salt = "PKCS5Salt";
        public const string SymKeyGen_Salt = "Salt";
        public const string SymKeyGen_SaltLen = "SaltLen";
        public const string SymKeyGen_Password = "Password";
        public const string SymKeyGen_Rounds = "Rounds";
        /// <summary>
        /// Extra parameter name for the extended key generation call.
        /// </summary>
        public const string SymKeyGenEx_PKCS5HashAlgId = "PKCS5HashAlgId";
        /// <summary>
        /// Name strings for token information entries; the version names match the SlotInfo ones.
        /// </summary>
        public const string TokenInfo_FWMajorVer = "FWMajorVer";
        public const string TokenInfo_FWMinorVer = "FWMinorVer";
        public const string TokenInfo_Flags = "Flags";
        public const string TokenInfo_HWMajorVer = "HWMajorVer";
        public const string TokenInfo_HWMinorVer = "HWMinorVer";
        public const string TokenInfo_Label = "Label";
        public const string TokenInfo_Manufacturer = "Manufacturer";
        public const string TokenInfo_MaxPINLen = "MaxPINLen";
        public const string TokenInfo_MaxRWSession = "MaxRWSession";
        public const string TokenInfo_MaxSession = "MaxSession";
        public const string TokenInfo_MinPINLen = "MinPINLen";
        public const string TokenInfo_Model = "Model";
        public const string TokenInfo_RWSession = "RWSession";
        public const string TokenInfo_Serial = "Serial";
        public const string TokenInfo_Session = "Session";
        /// <summary>
        /// Name strings for token object data and its length.
        /// </summary>
        public const string TokenObjectValue_TokenData = "TokenData";
        public const string TokenObjectValue_TokenDataLength = "TokenDataLength";
        /// <summary>
        /// Name strings for entries returned by algorithm enumeration.
        /// </summary>
        public const string AlgEnum_AlgId = "AlgId";
        public const string AlgEnum_AlgName = "AlgName";
        public const string AlgEnum_BlockLen = "BlockLen";
        public const string AlgEnum_KeyLen = "KeyLen";
        public const string AlgEnum_SymModes = "SymModes";

        /// <summary>
        /// Entry points exported by sgmcbin.dll; CharSet.Unicode marshals every string parameter as
        /// a UTF-16 wide string, each returns a uint status, and the pointer parameters need unsafe
        /// code and memory that stays put during the call.
        /// </summary>
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIInitialize(void* pInitArgs);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIFinalize();
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIControl(uint ulCtrlCmd, ControlParams* pParam);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIStoreOpen(string pchStoreName, uint ulFlags, uint* pulStoreHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIStoreClose(uint ulStoreHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIStoreCreate(string pchStoreName, uint ulFlags, uint* pulStoreHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIStoreDelete(uint ulStoreHdl, uint ulFlags);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIStoreAddCert(uint ulStoreHdl, byte* pbCertBlob, uint ulBlobLength, uint* pulCertHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIStoreAddCRL(uint ulStoreHdl, byte* pbCRLBlob, uint ulBlobLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIStoreDelCert(uint ulCertHdl, uint ulFlags);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIStoreEnumStores(uint ulType, uint* pulIdx, uint* pulStoreHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIStoreGetAttributes(uint ulStoreHdl, StoreAttributes* pAttributes);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIStoreEnumCertificates(uint ulStoreHdl, uint ulCertType, CertFindParams* pParams, uint* pulCertHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIPKCS12Import(uint ulStoreHdl, byte* pbBlob, uint ulBlobLength, string pchPassword, uint ulFlags);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIPKCS7Import(uint ulStoreHdl, byte* pbBlob, uint ulBlobLength, uint ulFlags);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIFreeHandle(uint ulCryptoHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBICertView(uint hdl, uint hCBIWndHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICertVerify(uint ulCertHdl, uint ulStoreHdl, CryptoParams* pulvResult);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIPKCS12Export(uint ulCertHdl, byte* pbBlob, uint* pulBlobLength, string pchPassword, uint ulFlags);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIPKCS7Export(uint ulCertHdl, byte* pbBlob, uint* pulBlobLength, uint ulFlags);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBICertImportFromToken(uint ulStoreHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBICertExportToToken(uint ulCertHdl, uint ulSlotId);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBICertMove(uint ulCertHdl, uint ulStoreHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBICertCopy(uint ulCertHdl, uint ulStoreHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICertGetIntendedKeyUsage(uint ulCryptoHdl, uint* pulKeyUsage);
        /// <summary>
        /// The attribute, parameter and info structs used by these pointer signatures are passed by
        /// address, so the caller owns their memory for the call.
        /// </summary>
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICertGetAttributes(uint ulCertHdl, CertAttributes* pParams);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICertGetExtensionList(uint ulCertHdl, char* pchOidList, uint* pulOidListLength);
        /// <summary>
        /// The char* buffers in this and the key store calls hold UTF-16 text, since a C# char is
        /// two bytes; lengths given with them count characters only if the native side defines them
        /// that way.
        /// </summary>
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICertGetExtension(uint ulCertHdl, string pchOid, char* pchDescription, uint* pulDescriptionLength, int* plCritical, byte* pbData, uint* pulDataLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICertCreate(CertCreateParams* pParam, uint ulCaKeyHdl, uint* pulCertHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICertGetSlotId(uint ulCertHdl, uint* pulSlotId);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICRLCreate(uint ulStoreHdl, uint ulKeyHdl, CryptoParams* pParams, uint* pulCrlHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBICRLAddCertificate(uint ulCrlHdl, uint ulCertHdl, uint ulCrlReason);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBICRLFinalize(uint ulCrlHdl, byte* pbCrlBlob, uint* pulBlobLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIGetMaxDataLength(uint ulParamHdl, uint* pulDataLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIEncrypt(uint ulRSACryptoHdl, uint ulForeignKeyHdl, int bFinalization, byte* pbPlain, uint ulPlainLength, byte* pbCipher, uint* pulCipherLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIRecrypt(uint ulCryptoHdlSrcRsa, uint ulCryptoHdlDstRsa, uint ulForeignKeyHdl, int bFinalization, byte* pbCipherInSrc, uint ulCipherInLength, byte* pbCipherOutDst, uint* pulCipherOutLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIDecrypt(uint ulRSACryptoHdl, uint ulForeignKeyHdl, int bFinalization, byte* pbCipher, uint ulCipherLength, byte* pbPlain, uint* pulPlainLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISymKeyGen(SymKeyGenParams* pParams, uint* pulCryptoHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISymKeyGenEx(SymKeyGenExParams* pParams, uint* pulCryptoHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISymSetIV(uint ulCryptoHdl, byte* pbIV, uint ulIVLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBISymSetMode(uint ulCryptoHdl, uint ulMode);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBISymSetPaddingMode(uint ulCryptoHdl, uint ulMode);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISymGetBlockLength(uint ulCryptoHdl, uint* pulBlockLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISymKeyImport(uint ulCryptoHdl, uint ulFormat, byte* pbData, uint ulDataLength, uint* pKeyHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISymKeyExport(uint ulCryptoHdl, uint ulFormat, uint ulOptions, byte* pbData, uint* pulDataLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISymDuplicateKey(uint ulCryptoHdl, uint* pulCryptoHdlNew);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIAlgEnumAlgorithms(uint ulIndex, uint* pulAlgHdl, AlgEnumEntry* pAttributes);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIHashCreate(uint ulAlgId, byte* pbKey, uint ulKeyLength, uint* pulHashHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIHashCreateEx(uint ulAlgId, uint ulKeyHdl, uint* pulHashHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIHashData(uint ulHashHdl, byte* pbData, uint ulDataLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIHashFinalize(uint ulHashHdl, byte* pbHash, uint* pulHashLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIHashGetLength(uint ulCryptoHdl, uint* pulHashLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISymGetKeyAttributes(uint ulCryptoHdl, SymKeyAttributes* pAttributes);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIHashSign(uint ulHashHdl, uint ulRsaHdl, byte* pbBuffer, uint* pulBufferLen);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIHashVerify(uint ulHashHdl, uint ulRsaHdl, byte* pbBuffer, uint ulBufferLen);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIRNDGet(byte* pBuffer, uint ulLength);
        /// <summary>
        /// The int flag parameters here and in CBIKeyStoreClose follow the zero or nonzero
        /// convention of a C BOOL.
        /// </summary>
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISlotGetList(int bTokenPresent, uint* pulSlotList, uint* pulCount);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISlotGetInfo(uint ulSlotId, SlotInfo* pInfo);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBISlotWaitForEventAt(uint ulSlotId, uint ulEvent, uint ulTimeOut);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISlotWaitForEvent(uint ulEvent, uint ulTimeOut, uint* pulSlotId);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBISlotTokenPresent(uint ulSlotId, int* pbPresent);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBITokenGetInfo(uint ulSlotId, TokenInfo* pInfo);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBITokenPinPresented(uint ulSlotId, uint* pulUserType);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBITokenInitPin(uint ulSlotId, string pchSoPin, string pchUserPin);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBITokenInit(uint ulSlotId, string pchSoPin, string pchLabel);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBITokenSetPin(uint ulSlotId, uint ulUserType, string pchOldPin, string pchNewPin);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBITokenBlockPin(uint ulSlotId);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBITokenLogin(uint ulSlotId, uint ulUserType, string pchPin);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBITokenLogout(uint ulSlotId);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBITokenGetObjectValue(uint ulSlotId, string pchLabel, byte* pbObjectValue, uint* pulObjectValueLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBITokenSetObjectValue(uint ulSlotId, string pchLabel, byte* pbObjectValue, uint ulObjectValueLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBITokenEraseObjectValue(uint ulSlotId, string pchLabel);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBITokenCreateObject(uint ulSlotId, string pchLabel, byte* pbObjectValue, uint ulObjectValueLength, uint ulCreateIndicator);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBITokenDestroyObject(uint ulSlotId, string pchLabel);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreOpen(string pchStoreName, uint ulAutoReload, uint* pulKsHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIKeyStoreClose(uint ulKsHdl, int bContainerOperation);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreGetKey(uint ulKsHdl, string pchKeyName, uint* pulCryptoHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreEnumKey(uint ulKsHdl, uint ulIndex, string pchFilter, char* pchKeyName, uint ulKeyLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIKeyStoreReload(uint ulKsHdl, uint ulCertHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreSendKey(uint ulKsHdl, string pchKeyName, string pchKeyData, byte* pbKeyGUID);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIKeyStoreRemoveKey(uint ulKsHdl, string pchKeyName);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreGetKeyName(uint ulKsHdl, string pchKeyGUID, char* pchKeyName, uint ulKeyLength);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreGetKeyGUID(uint ulKsHdl, string pchKeyName, char* pchKeyGUID, uint ulGUIDLength);

        /// <summary>
        /// Has nothing to set up; native work begins only when CBIWInitialize is called.
        /// </summary>
        public SGM_CBIWrapper()
        {
        }

        /// <summary>
        /// The code page argument is not stored and changes nothing about later calls.
        /// </summary>
        public SGM_CBIWrapper(int iCodePage)
        {
        }

        /// <summary>
        /// Admits only callers whose assembly shares this assembly's public key token, then starts
        /// the native library; it returns 0x20000020 for a mismatched caller and otherwise whatever
        /// CBIInitialize returns.
        /// </summary>
        public unsafe virtual uint CBIWInitialize()
        {
            string callerName;
            // A new StackTrace taken here has this method as frame 0 and its direct caller as
            // frame 1.
            StackTrace trace = new StackTrace();
            // Without a caller frame there is nothing to compare, so the check fails with an
            // exception instead of a status code.
            if (trace.FrameCount < 2)
            {
                throw new InvalidOperationException("Link Demand failure");
            }
            StackFrame frame = trace.GetFrame(0);
            StackFrame callerFrame = trace.GetFrame(1);
            MethodBase method = frame.GetMethod();
            MethodBase callerMethod = callerFrame.GetMethod();
            // Both names are full assembly names, in the form name, Version, Culture,
            // PublicKeyToken, with the token last.
            string assemblyFullName = method.DeclaringType.Assembly.FullName;
            callerName = callerMethod.DeclaringType.Assembly.FullName;
            // LastIndexOf finds where the "PublicKeyToken" part starts in each name.
            int index = assemblyFullName.LastIndexOf("PublicKeyToken");
            int callerIndex = callerName.LastIndexOf("PublicKeyToken");
            // 0x1f is 31 characters, the length of "PublicKeyToken=" (15) plus a 16-digit hex
            // token, so this takes this assembly's token exactly; the caller's part runs to the
            // end of its name, so any extra text after its token makes the strings differ.
            if (string.Compare(assemblyFullName.Substring(index, 0x1f), callerName.Substring(callerIndex, callerName.Length - callerIndex)) != 0)
            {
                // The native library is left untouched on a mismatch, so later calls from that
                // caller run without CBIInitialize.
                return 0x20000020u;
            }
            // NativeGlobals.InitParameters is passed as the native init argument pointer.
            return CBIInitialize((void*) NativeGlobals.InitParameters);
        }

        /// <summary>
        /// Returns the native status of CBIFinalize; this class tracks no init state, so repeated
        /// or unpaired calls are left to the native side.
        /// </summary>
        public virtual uint CBIWFinalize()
        {
            return CBIFinalize();
        }

        /// <summary>
        /// Forwards the store handle unchanged; after closing it, treat that handle value as no
        /// longer valid for this store.
        /// </summary>
        public virtual uint CBIWStoreClose(uint storeHdl)
        {
            return CBIStoreClose(storeHdl);
        }

        /// <summary>
        /// The flags argument takes values such as cCertStoreDeletion_AllForced.
        /// </summary>
        public virtual uint CBIWStoreDelete(uint storeHdl, uint flags)
        {
            return CBIStoreDelete(storeHdl, flags);
        }

        /// <summary>
        /// Pins the CRL bytes so the garbage collector cannot move the array while the native code
        /// reads it, then passes its address and length.
        /// </summary>
        public unsafe virtual uint CBIWStoreAddCRL(uint storeHdl, byte[] bCrlBuffer)
        {
            uint result = 0;
            byte* pChar;
            // The length is read before pinning, so a null array throws NullReferenceException
            // here instead of returning a status.
            uint length = (uint) bCrlBuffer.Length;
            // A pinned handle keeps the array at a fixed address until Free; an empty array still
            // pins and passes a length of 0.
            GCHandle handle = GCHandle.Alloc(bCrlBuffer, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = handle.AddrOfPinnedObject();
                pChar = (byte*) ptr.ToPointer();
                result = CBIStoreAddCRL(storeHdl, pChar, length);
            }
            finally
            {
                // Freeing in finally releases the pin even if the native call throws, so the array
                // is not left fixed in the heap.
                handle.Free();
            }
            return result;
        }

        public virtual uint CBIWStoreDelCert(uint certHdl, uint flags)
        {
            return CBIStoreDelCert(certHdl, flags);
        }

        /// <summary>
        /// Same pin-call-free sequence as CBIWStoreAddCRL, but the length is read inside the try,
        /// after the handle is allocated.
        /// </summary>
        public unsafe virtual uint CBIWPKCS7Import(uint storeHdl, byte[] bPKCS7BLOB, uint flags)
        {
            uint result = 0;
            byte* pChar;
            GCHandle handle = GCHandle.Alloc(bPKCS7BLOB, GCHandleType.Pinned);
            try
            {
                uint length = (uint) bPKCS7BLOB.Length;
                IntPtr ptr = handle.AddrOfPinnedObject();
                pChar = (byte*) ptr.ToPointer();
                result = CBIPKCS7Import(storeHdl, pChar, length, flags);
            }
            finally
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Releases a native handle of any kind by its uint value; a handle value should not be
        /// used again after this returns success.
        /// </summary>
        public virtual uint CBIWFreeHandle(uint cryptoHdl)
        {
            return CBIFreeHandle(cryptoHdl);
        }

        /// <summary>
        /// Passes the window handle as a 32-bit uint, so the native viewer receives only those 32
        /// bits.
        /// </summary>
        public virtual uint CBIWCertView(uint cryptoHdl, uint hCBIWndHdl)
        {
            return CBICertView(cryptoHdl, hCBIWndHdl);
        }

        /// <summary>
        /// Certificates are imported into the store named by storeHdl.
        /// </summary>
        public virtual uint CBIWCertImportFromToken(uint storeHdl)
        {
            return CBICertImportFromToken(storeHdl);
        }

        /// <summary>
        /// Copies the certificate to the token in slotId; the status reports failures such as an
        /// empty slot.
        /// </summary>
        public virtual uint CBIWCertExportToToken(uint cryptoHdl, uint slotId)
        {
            return CBICertExportToToken(cryptoHdl, slotId);
        }

        /// <summary>
        /// Move and copy take the same arguments; only the native call differs.
        /// </summary>
        public virtual uint CBIWCertMove(uint cryptoHdl, uint storeHdl)
        {
            return CBICertMove(cryptoHdl, storeHdl);
        }

        public virtual uint CBIWCertCopy(uint cryptoHdl, uint storeHdl)
        {
            return CBICertCopy(cryptoHdl, storeHdl);
        }

        /// <summary>
        /// revocReason takes one of the cCrlRevoc_ values; the certificate is added to a CRL handle
        /// that CBICRLCreate produced.
        /// </summary>
        public virtual uint CBIWCRLAddCertificate(uint crlHdl, uint certHdl, uint revocReason)
        {
            return CBICRLAddCertificate(crlHdl, certHdl, revocReason);
        }

        /// <summary>
        /// Pins the IV bytes for the native call; the IV length comes from the array, so a 16-byte
        /// array sets a 16-byte IV.
        /// </summary>
        public unsafe virtual uint CBIWSymSetIV(uint ulCryptoHdl, byte[] bIV)
        {
            uint result = 0;
            byte* pChar;
            uint length = (uint) bIV.Length;
            GCHandle handle = GCHandle.Alloc(bIV, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = handle.AddrOfPinnedObject();
                pChar = (byte*) ptr.ToPointer();
                result = CBISymSetIV(ulCryptoHdl, pChar, length);
            }
            finally
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// mode takes a cSymMode_ value, sent to the native side unchanged.
        /// </summary>
        public virtual uint CBIWSymSetMode(uint hdl, uint mode)
        {
            return CBISymSetMode(hdl, mode);
        }

        public virtual uint CBIWSymSetPaddingMode(uint cryptoHdl, uint mode)
        {
            return CBISymSetPaddingMode(cryptoHdl, mode);
        }

        /// <summary>
        /// Feeds the whole array into the hash handle in one native call; splitting data over
        /// several calls feeds the same bytes if the native hash keeps its state between them.
        /// </summary>
        public unsafe virtual uint CBIWHashData(uint ulHashHdl, byte[] bData)
        {
            uint result = 0;
            byte* pChar;
            uint length = (uint) bData.Length;
            GCHandle handle = GCHandle.Alloc(bData, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = handle.AddrOfPinnedObject();
                pChar = (byte*) ptr.ToPointer();
                result = CBIHashData(ulHashHdl, pChar, length);
            }
            finally
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Checks the signature bytes against the hash handle using the key in cryptoHdl, and the
        /// native status is the result.
        /// </summary>
        public unsafe virtual uint CBIWHashVerify(uint hashHdl, uint cryptoHdl, byte[] bSignature)
        {
            uint result = 0;
            // A null signature returns InvalidParameter before any pinning; unlike the CRL and IV
            // wrappers, it does not throw.
            if (bSignature == null)
            {
                return (uint)CbiErrorCode.InvalidParameter;
            }
            byte* pChar;
            uint length = (uint) bSignature.Length;
            GCHandle handle = GCHandle.Alloc(bSignature, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = handle.AddrOfPinnedObject();
                pChar = (byte*) ptr.ToPointer();
                result = CBIHashVerify(hashHdl, cryptoHdl, pChar, length);
            }
            finally
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Fills the caller's array with native random bytes; a 32-byte array asks for 32 bytes,
        /// and a null or empty array returns InvalidParameter without calling native code.
        /// </summary>
        public unsafe virtual uint CBIWRNDGet(byte[] bRND)
        {
            if (bRND != null)
            {
                int length = bRND.Length;
                if (length != 0)
                {
                    uint result = 0;
                    uint bufferLength = (uint) length;
                    GCHandle handle = GCHandle.Alloc(bRND, GCHandleType.Pinned);
                    try
                    {
                        IntPtr ptr = handle.AddrOfPinnedObject();
                        // The pointer is taken from the pinned handle so the native code writes
                        // straight into the managed array.
                        result = CBIRNDGet((byte*) ptr.ToPointer(), bufferLength);
                    }
                    finally
                    {
                        handle.Free();
                    }
                    return result;
                }
            }
            return (uint)CbiErrorCode.InvalidParameter;
        }

        /// <summary>
        /// eventId and timeout go unchanged to the native wait, which decides what a timeout value
        /// means.
        /// </summary>
        public virtual uint CBIWSlotWaitForEventAt(uint slotId, uint eventId, uint timeout)
        {
            return CBISlotWaitForEventAt(slotId, eventId, timeout);
        }

        /// <summary>
        /// Acts on the token in slotId; the result reports whether the slot held a token.
        /// </summary>
        public virtual uint CBIWTokenBlockPin(uint slotId)
        {
            return CBITokenBlockPin(slotId);
        }

        /// <summary>
        /// Ends the login made through the native CBITokenLogin for that slot.
        /// </summary>
        public virtual uint CBIWTokenLogout(uint slotId)
        {
            return CBITokenLogout(slotId);
        }

        /// <summary>
        /// Erases the value of the token object named by strLabel, pinning the label string for the
        /// duration of the native call.
        /// </summary>
        public virtual uint CBIWTokenEraseObjectValue(uint slotId, string strLabel)
        {
            uint result;
            // The marshaller sends the string to native code as its own UTF-16 copy, so the pin
            // only keeps the managed string fixed during the call.
            GCHandle handle = GCHandle.Alloc(strLabel, GCHandleType.Pinned);
            result = 0;
            try
            {
                result = CBITokenEraseObjectValue(slotId, strLabel);
            }
            finally
            {
                handle.Free();
            }
            return result;
        }

        /// <summary>
        /// Passes 0 for bContainerOperation, so this wrapper always closes without the container
        /// option.
        /// </summary>
        public virtual uint CBIWKeyStoreClose(uint ulKsHdl)
        {
            return CBIKeyStoreClose(ulKsHdl, 0);
        }

        /// <summary>
        /// Asks the native key store to reload, passing the certificate handle with the request.
        /// </summary>
        public virtual uint CBIWKeyStoreReload(uint ksHdl, uint certHdl)
        {
            return CBIKeyStoreReload(ksHdl, certHdl);
        }

        /// <summary>
        /// Copies an ArrayList of boxed bytes into a native buffer, where *ulBufferLen holds the
        /// capacity on entry and the count written on success.
        /// </summary>
        protected unsafe uint ArrayListToChar(ArrayList pList, byte* pchBuffer, uint* ulBufferLen)
        {
            int index;
            uint result;
            ValueType item;
            result = 0;
            // Too small a buffer leaves both it and *ulBufferLen unchanged; a list of 3 with
            // capacity 2 returns BufferTooSmall, while capacity 5 sets *ulBufferLen to 3.
            if (*ulBufferLen < pList.Count)
            {
                result = (uint)CbiErrorCode.BufferTooSmall;
            }
            else
            {
                *ulBufferLen = (uint) pList.Count;
                index = 0;
                while (index < pList.Count)
                {
                    try
                    {
                        // Elements that are not value types fail this cast and return
                        // InvalidParameter.
                        item = (ValueType) pList[index];
                    }
                    catch (Exception)
                    {
                        return (uint)CbiErrorCode.InvalidParameter;
                    }
                    // Converting from ValueType to byte unboxes, which works only for elements
                    // boxed as byte.
                    pchBuffer[index] = (byte) item;
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Fills pList with ulBufferLen bytes from the native buffer, each boxed as byte, so
        /// ArrayListToChar can read the list back.
        /// </summary>
        protected unsafe uint CharToArrayList(byte* pchBuffer, uint ulBufferLen, ArrayList pList)
        {
            uint index;
            // Clearing first means the list holds only this buffer's bytes, and a length of 0
            // leaves it empty.
            pList.Clear();
            index = 0;
            // The guard keeps the do-while from reading one byte when ulBufferLen is 0.
            if (0 < ulBufferLen)
            {
                do
                {
                    pList.Add(pchBuffer[index]);
                    index++;
                }
                while (index < ulBufferLen);
            }
            // Always returns 0; there is no way to report a failure from here.
            return 0;
        }

        /// <summary>
        /// Copies ulBufferLen native bytes to the start of byteArray and leaves the rest untouched;
        /// an 8-byte array with a length of 5 gets 5 new bytes and keeps its last 3.
        /// </summary>
        protected unsafe uint CharToByteArray(byte* pchBuffer, uint ulBufferLen, byte[] byteArray)
        {
            // A null array or one shorter than ulBufferLen returns BufferTooSmall and copies
            // nothing.
            if ((byteArray != null) && (byteArray.Length >= ulBufferLen))
            {
                uint index = 0;
                if (0 < ulBufferLen)
                {
                    do
                    {
                        byteArray[index] = pchBuffer[index];
                        index++;
                    }
                    while (index < ulBufferLen);
                }
                // Success is 0, as in the native status codes, even when nothing was copied.
                return 0;
            }
            return (uint)CbiErrorCode.BufferTooSmall;
        }

        /// <summary>
        /// Has no effect on the calls in this class, whose string parameters are all marshalled as
        /// UTF-16 under CharSet.Unicode.
        /// </summary>
        public virtual void SetCodePage(int iCodePage)
        {
        }
    }
}
