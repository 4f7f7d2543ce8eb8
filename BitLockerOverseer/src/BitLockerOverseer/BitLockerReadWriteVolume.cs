/*
 * Adds the state-changing BitLocker operations to the read-only volume class. Most methods forward
 * to the BitLockerProxy inherited from the base class and turn a nonzero status it returns into a
 * Win32Exception carrying that code. Protector-creating methods receive the new protector ID
 * through a ref argument and pass it with the proxy to KeyProtectorFactory, which builds the
 * IKeyData handed back to the caller. Lock and the two unlock methods read the inherited Locked
 * state first and skip the proxy call when the volume is already in the wanted state.
 * Hardware-test reboot data goes to the RebootInfo singleton instead of the proxy.
 */
using System;
using System.Security;
using System.Diagnostics;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices;
using BelreFen;
using WmiHermes;
using System.Runtime.ExceptionServices;

namespace BitLockerOverseer
{
    /// <summary>
    /// Declared unsafe because two of its methods take raw GpoConfig pointers, which are only
    /// passed through to Helper.
    /// </summary>
    internal unsafe class BitLockerReadWriteVolume : BitLockerReadOnlyVolume, IReadWriteVolume
	{
        /// <summary>
        /// Both constructors hand their argument straight to the base class and add no state of
        /// their own.
        /// </summary>
        public BitLockerReadWriteVolume(WMIBitLockerProxy gpBitLockerProxy) : base(gpBitLockerProxy)
        {
        }

        public BitLockerReadWriteVolume(System.Management.ManagementObject gpEncryptableVolume) : base(gpEncryptableVolume)
        {
        }

        // -------------------------------------------------------------------------------
        //
        // Dispose of all unmanaged resource.
        //
        // -------------------------------------------------------------------------------

        [HandleProcessCorruptedStateExceptions]

        override protected void Dispose([MarshalAs(UnmanagedType.U1)] bool bDeterministicCall)
        {
            try
            {
                if (bDeterministicCall)
                {
                    //
                    // The deterministic call comes from within this class. We can cleanup
                    // both managed and native resources. Do not call Dispose methods of
                    // other objects in the Finalize. The Finalize could be delayed and thus
                    // those will not be alive.
                    //
                }
            }
            finally
            {
                // Sits in finally so the base class still disposes even when the deterministic
                // branch throws, and it receives the same flag.
                base.Dispose(bDeterministicCall);
            }
        }

        public virtual void DisableKeyProtectors()
        {
            uint ret = BitLockerProxy.DisableKeyProtectors();
            
            if (ret != 0)
            {
                // unchecked lets a status with the high bit set become a negative int instead of
                // overflowing in a checked build: 0x80000000 becomes -2147483648, which the
                // exception keeps as its NativeErrorCode.
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void EnableKeyProtectors()
        {
            uint ret = BitLockerProxy.EnableKeyProtectors();

            if (ret != 0)
            {
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void DeleteKeyProtector(IKeyData gpProtectorToRemove)
        {
            // A null protector throws NullReferenceException here, before the proxy is called;
            // only its ID is sent.
            uint ret = BitLockerProxy.DeleteKeyProtector(gpProtectorToRemove.ID);
            
            if (ret != 0)
            {
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void DeleteKeyProtectors()
        {
            // Protectors are disabled first; if that fails its Win32Exception propagates and
            // nothing is deleted.
            this.DisableKeyProtectors();
            uint ret = BitLockerProxy.DeleteKeyProtectors();
            
            if (ret != 0)
            {
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void Encrypt(EncryptionMethodType.Enum EncryptionMethod, EncryptionFlags.Enum EncryptionFlags)
        {
            // The enum values are passed as their raw uint numbers, so they must match the numbers
            // the proxy expects.
            uint ret = BitLockerProxy.Encrypt((uint)EncryptionMethod, (uint)EncryptionFlags);
            
            if (ret != 0)
            {
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void EncryptAfterHardwareTest(EncryptionMethodType.Enum EncryptionMethod, EncryptionFlags.Enum EncryptionFlags)
        {
            // Same argument handling as Encrypt, but through the proxy's hardware-test variant.
            uint ret = BitLockerProxy.EncryptAfterHardwareTest((uint)EncryptionMethod, (uint)EncryptionFlags);
            
            if (ret != 0)
            {
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void Decrypt()
        {
            uint ret = BitLockerProxy.Decrypt();
            
            if (ret != 0)
            {
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void PauseConversion()
        {
            uint ret = BitLockerProxy.PauseConversion();
            
            if (ret != 0)
            {
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void ResumeConversion()
        {
            uint ret = BitLockerProxy.ResumeConversion();
            
            if (ret != 0)
            {
                throw new Win32Exception(unchecked((int)ret));
            }
        }

        public virtual void Lock([MarshalAs(UnmanagedType.U1)] bool bForceDismount)
        {
			// Locking an already locked volume is a silent no-op; Locked comes from the base
			// class.
			if( !Locked )
			{
				uint ret = BitLockerProxy.Lock(bForceDismount);
			
				if (ret != 0)
				{
					throw new Win32Exception(unchecked((int)ret));
				}
			}
        }

        public virtual void UnlockWithExternalKey(byte[] arrayExternalKey)
        {
			// On an unlocked volume this returns without using the key, so no error is raised even
			// for a wrong key.
			if( Locked )
			{
				uint ret = BitLockerProxy.UnlockWithExternalKey(arrayExternalKey);

				if (ret != 0)
				{
					throw new Win32Exception(unchecked((int)ret));
				}
			}
        }

        public virtual void UnlockWithNumericalPassword(String strNumericalPassword)
        {
			if( Locked )
			{
				// The password is passed by ref, so the proxy may replace the local copy, but the
				// caller's string is never changed because the parameter itself is by value.
				uint ret = BitLockerProxy.UnlockWithNumericalPassword(ref strNumericalPassword);

				if (ret != 0)
				{
					throw new Win32Exception(unchecked((int)ret));
				}
			}
        }

        public virtual IKeyData ProtectKeyWithNumericalPassword(String strFriendlyName, String strNumericalPassword)
        {
            // Stays null until the proxy writes the new protector's ID into it through the ref
            // argument.
            String strKeyProtectorId = null;
			
			uint ret = BitLockerProxy.ProtectKeyWithNumericalPassword(strFriendlyName, strNumericalPassword, ref strKeyProtectorId);

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}

			// Reached only on status zero, so the factory gets the ID the proxy just wrote.
			return KeyProtectorFactory.InstantiateKeyProtector(BitLockerProxy, strKeyProtectorId);
        }

        public virtual IKeyData ProtectKeyWithPassphrase(String strFriendlyName, SecureString strPassphrase)
        {
            String strKeyProtectorId = null;

			// The passphrase stays a SecureString all the way to the proxy; it is never turned
			// into a String here.
			uint ret = BitLockerProxy.ProtectKeyWithPassphrase(strFriendlyName, strPassphrase, ref strKeyProtectorId);

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}

			return KeyProtectorFactory.InstantiateKeyProtector(BitLockerProxy, strKeyProtectorId);
        }

        public virtual IKeyData ProtectKeyWithExternalKey(String strFriendlyName, byte[] arrayExternalKey)
        {
            String strKeyProtectorId = null;

			uint ret = BitLockerProxy.ProtectKeyWithExternalKey(strFriendlyName, arrayExternalKey, ref strKeyProtectorId);

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}

			return KeyProtectorFactory.InstantiateKeyProtector(BitLockerProxy, strKeyProtectorId);
        }

        public virtual IKeyData ProtectKeyWithTPM(String strFriendlyName, ITpmProfile TPMValidationProfile)
        {
            byte[]   arrayConvertedTpmValidationProfile = null;
            String strKeyProtectorId = null;

			// A null profile is passed on as a null array rather than converted; otherwise the
			// profile flattens itself with GetProfileArray.
			if (TPMValidationProfile != null)
			{
				arrayConvertedTpmValidationProfile = TPMValidationProfile.GetProfileArray();
			}

			uint ret = BitLockerProxy.ProtectKeyWithTPM(strFriendlyName, arrayConvertedTpmValidationProfile, ref strKeyProtectorId);

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}

			return KeyProtectorFactory.InstantiateKeyProtector(BitLockerProxy, strKeyProtectorId);
        }

        public virtual IKeyData ProtectKeyWithTPMAndPIN(String strFriendlyName, ITpmProfile TPMValidationProfile, SecureString strPIN)
        {
            byte[]   arrayConvertedTpmValidationProfile = null;
            String strKeyProtectorId = null;
			
			if (TPMValidationProfile != null)
			{
				arrayConvertedTpmValidationProfile = TPMValidationProfile.GetProfileArray();
			}

			// The PIN stays a SecureString, as the passphrase does in ProtectKeyWithPassphrase.
			uint ret = BitLockerProxy.ProtectKeyWithTPMAndPIN(strFriendlyName, arrayConvertedTpmValidationProfile, strPIN, ref strKeyProtectorId);

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}

			return KeyProtectorFactory.InstantiateKeyProtector(BitLockerProxy, strKeyProtectorId);
        }

        public virtual IKeyData ProtectKeyWithTPMAndStartupKey(String strFriendlyName, ITpmProfile TPMValidationProfile, byte[] arrayExternalKey)
        {
            byte[]   arrayConvertedTpmValidationProfile = null;
            String strKeyProtectorId = null;

			if (TPMValidationProfile != null)
			{
				arrayConvertedTpmValidationProfile = TPMValidationProfile.GetProfileArray();
			}

			// The startup key bytes go to the proxy alongside the profile array, in one call.
			uint ret = BitLockerProxy.ProtectKeyWithTPMAndStartupKey(strFriendlyName, arrayConvertedTpmValidationProfile, arrayExternalKey, ref strKeyProtectorId);

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}

			return KeyProtectorFactory.InstantiateKeyProtector(BitLockerProxy, strKeyProtectorId);
        }

        public virtual void SaveExternalKeyToFile(IKeyData gpKeyData, String strPath)
        {
			// Starting at 1 makes a null key fail too: with Debug.Assert compiled out of release
			// builds, a null gpKeyData skips the proxy and throws Win32Exception(1).
			uint ret = 1;

            Debug.Assert(gpKeyData != null);

			if (gpKeyData != null)
			{
				ret = BitLockerProxy.SaveExternalKeyToFile(gpKeyData.ID, strPath);
			}

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}
        }

        public virtual void EnableAutoUnlock(IKeyData gpExternalKey)
        {
			// Same guard as SaveExternalKeyToFile: a null key gives Win32Exception(1) instead of a
			// NullReferenceException.
			uint ret = 1;

            Debug.Assert(gpExternalKey != null);

			if (gpExternalKey != null)
			{
				ret = BitLockerProxy.EnableAutoUnlock(gpExternalKey.ID);
			}

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}
        }

        public virtual void DisableAutoUnlock()
        {
			uint ret = BitLockerProxy.DisableAutoUnlock();

			if (ret != 0)
			{
				throw new Win32Exception(unchecked((int)ret));
			}
        }

        public virtual void ClearAllAutoUnlockKeys()
        {
            BitLockerProxy.ClearAllAutoUnlockKeys();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsPassphraseProtectorSupported(GpoConfig* gpoConfig, [MarshalAs(UnmanagedType.U1)] bool isSystemVolume)
        {
            // Passes both arguments straight to Helper.IsPasswordProtectorSupported and returns
            // its answer unchanged.
            return Helper.IsPasswordProtectorSupported(gpoConfig, isSystemVolume);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsInputProtectorAllowed(GpoConfig* gpoConfig, [MarshalAs(UnmanagedType.U1)] bool isSystemVolume)
        {
            // Allowed by default; only a system volume can be refused.
            bool bAllow = true;

            if (isSystemVolume)
            {
                bool bWindows7Onwards = Helper.IsWindows7Onwards();
                bool bTpmProtectorSupported = Helper.IsTpmProtectorSupported(gpoConfig);

                // Refusal needs both conditions: for a system volume where Helper reports Windows
                // 7 onwards but no TPM protector support, the result is false; if either check
                // goes the other way, or the volume is not a system volume, it stays true.
                if (bWindows7Onwards == true && bTpmProtectorSupported == false)
                {
                    bAllow = false;
                }
            }

            return bAllow;
        }

        public virtual void SetHardwareTestInfo(IKeyData loginProtector)
        {
            // A null protector still records the hardware-test reason, with a null ID in place of
            // the protector's.
            RebootInfo.Instance().SetRebootReason(RebootInfo.RebootReason.BitlockerHardwareTest, loginProtector != null ? loginProtector.ID : null);
        }

        public virtual void ResetHardwareTestInfo()
        {
            // Clears whatever reboot reason the singleton holds, including one set by
            // SetHardwareTestInfo.
            RebootInfo.Instance().ResetRebootReason();
        }
    }
}
