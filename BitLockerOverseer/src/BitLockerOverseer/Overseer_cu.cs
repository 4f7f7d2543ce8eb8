/*
 * Wraps BitLocker key protectors and volumes for WMI access, and declares the public BelreFen
 * interfaces they are used through. Each protector class binds a WMIBitLockerProxy to one
 * protector ID through KeyProtectorBase; a few override one property that queries the proxy and
 * turns a non-zero status into a Win32Exception. The WmiHermes loaders build the object chain in
 * steps: ManagementObject items become WMIBitLockerProxy objects, and proxies become read-only or
 * read-write volume objects. DEBUG is defined here, so the Debug.Assert count checks in those
 * loaders are compiled into this file's code.
 */
#define DEBUG
namespace BitLockerOverseer
{
	/// <summary>
	/// Protector type for TPM-only protection; it differs from the base only in reading the
	/// validation profile.
	/// </summary>
	internal class TpmKeyProtector : KeyProtectorBase
	{
		public TpmKeyProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		/// <summary>
		/// Each read makes a new proxy call with this protector's ID and wraps the returned bytes
		/// in a new TpmProfile. A non-zero status is thrown as a Win32Exception carrying that
		/// status as its error code, so callers get no profile object in that case.
		/// </summary>
		public override BelreFen.ITpmProfile TpmValidationProfile
		{
			get
			{
				uint iStatus = 0;
				byte[] arrayValidationProfile = null;
				iStatus = BitLockerProxy.GetKeyProtectorPlatformValidationProfile(ID, ref arrayValidationProfile);
				if(iStatus != 0)
				{
					throw new System.ComponentModel.Win32Exception((int)iStatus);
				}
				return new BelreFen.TpmProfile(arrayValidationProfile);
			}
		}
		/// <summary>
		/// Dispose adds no cleanup of its own and passes bDisposing straight to the base. Both
		/// branches make the same call with the same value. The call sits in a finally block after
		/// an empty try, so it runs through the finally path.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class ExternalKeyProtector : KeyProtectorBase
	{
		/// <summary>
		/// The constructor only forwards the proxy and protector ID; KeyProtectorBase stores them
		/// and exposes them as BitLockerProxy and ID.
		/// </summary>
		public ExternalKeyProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		/// <summary>
		/// Asks the proxy for the file name tied to this external-key protector, and throws a
		/// Win32Exception with the status code when the proxy reports anything other than zero.
		/// </summary>
		public override string ExternalKeyFileName
		{
			get
			{
				uint iStatus = 0;
				string strPath = null;
				// The proxy takes the ID by ref, and a C# property cannot be passed by ref. ID is
				// therefore copied into a local first, and any value the proxy writes back to it
				// is discarded.
				string strProtectorId = ID;
				iStatus = BitLockerProxy.GetExternalKeyFileName(ref strProtectorId, ref strPath);
				if(iStatus != 0)
				{
					throw new System.ComponentModel.Win32Exception((int)iStatus);
				}return strPath;
			}
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class NumericalPasswordProtector : KeyProtectorBase
	{
		public NumericalPasswordProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		/// <summary>
		/// Fetches the numerical password text for this protector ID on every read; nothing is
		/// cached. A status of 0 returns the string the proxy filled in.
		/// </summary>
		public override string NumericalPassword
		{
			get
			{
				uint iStatus = 0;
				string strPassword = null;
				iStatus = BitLockerProxy.GetKeyProtectorNumericalPassword(ID, ref strPassword);
				if(iStatus != 0)
				{
					throw new System.ComponentModel.Win32Exception((int)iStatus);
				}return strPassword;
			}
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	/// <summary>
	/// This class and the protector classes below it add no members beyond construction and
	/// disposal. The concrete type is the only thing that marks which kind of protector an object
	/// wraps.
	/// </summary>
	internal class RecoveryPasswordProtector : KeyProtectorBase
	{
		public RecoveryPasswordProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class ExternalKeyFileProtector : KeyProtectorBase
	{
		public ExternalKeyFileProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class PassphraseProtector : KeyProtectorBase
	{
		public PassphraseProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class AutoUnlockProtector : KeyProtectorBase
	{
		public AutoUnlockProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class TpmPinProtector : KeyProtectorBase
	{
		public TpmPinProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class TpmStartupKeyProtector : KeyProtectorBase
	{
		public TpmStartupKeyProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class CertificateProtector : KeyProtectorBase
	{
		public CertificateProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	internal class SmartCardProtector : KeyProtectorBase
	{
		public SmartCardProtector(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId) : base(gpBitLockerProxy, strVolumeKeyProtectorId)
		{
		}
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			try
			{
			}finally
			{
				if(bDisposing)
				{
					base.Dispose(true);
				}else
				{
					base.Dispose(false);
				}
			}
		}
	}
}

namespace BitLockerOverseer
{
	/// <summary>
	/// The signature matches the constructor parameters of every protector class above. A factory
	/// can hold one delegate per protector kind and create any of them through the same call shape,
	/// receiving it as IKeyData.
	/// </summary>
	internal delegate BelreFen.IKeyData InstantiateKPDelegate(WMIBitLockerProxy gpBitLockerProxy, string strVolumeKeyProtectorId);
}

namespace BelreFen
{
	public interface IConfigure
	{
		/// <summary>
		/// The indexer selects a read-write volume by drive letter. The char is marshalled as an
		/// unsigned 16-bit value for callers across the interop boundary.
		/// </summary>
		IReadWriteVolume this[[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char cDriveLetter] { get; }
		System.Collections.ObjectModel.ReadOnlyCollection<IReadWriteVolume> ReadWriteVolumes { get; }
	}
}

namespace BelreFen
{
	public interface IInfo
	{
		System.Collections.ObjectModel.ReadOnlyCollection<IReadOnlyVolume> ReadOnlyVolumes { get; }
	}
}

namespace BelreFen
{
	public interface IKeyData
	{
		KeyProtectorType.Enum Type { get; }
		string ID { get; }
		string FriendlyName { get; }
		string NumericalPassword { get; }
		string ExternalKeyFileName { get; }
		/// <summary>
		/// The All flag is marshalled as a one-byte boolean, like the other U1-annotated bool
		/// parameters and return values in these interfaces.
		/// </summary>
		byte[] ExternalKey([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool All);
		ITpmProfile TpmValidationProfile { get; }
	}
}

namespace BelreFen
{
	public interface ITpmProfile
	{
		System.Collections.ObjectModel.ReadOnlyCollection<RefTpmValidationLevel> ValidationProfile { get; }
		/// <summary>
		/// SpecialName flags this get_ method in metadata, so consumers can treat it as an accessor
		/// rather than as an ordinary method.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		string get_ValidationLevelName(TpmValidationLevel.Enum iLevel);
		/// <summary>
		/// IndexerName gives this indexer the metadata name ValidationLevelStatus. C# callers still
		/// use it as profile[level], to read or set the status of one validation level.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ValidationLevelStatus")]
		bool this[TpmValidationLevel.Enum iLevel]
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get;
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set;
		}
		/// <summary>
		/// Returns the profile as a byte array, the same form TpmKeyProtector reads from the proxy
		/// and passes to the TpmProfile constructor.
		/// </summary>
		byte[] GetProfileArray();
	}
}

namespace BelreFen
{
	public interface IReadOnlyVolume
	{
		bool Locked { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get; }
		bool AutoUnlockEnabled { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get; }
		bool AutoUnlockKeyStored { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get; }
		bool Protected { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get; }
		bool KeyProtectorAvailable { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get; }
		string DeviceID { get; }
		string PersistentVolumeID { get; }
		string DriveLetter { get; }
		EncryptionMethodType.Enum EncryptionMethod { get; }
		ProtectionType.Enum Protection { get; }
		/// <summary>
		/// The conversion state comes back as the return value, and the progress percentage is
		/// written to the caller's variable through ref.
		/// </summary>
		ConversionStatusType.Enum GetConversionStatus(ref uint iPercentage);
		IKeyData[] GetKeyProtectors(KeyProtectorType.Enum iType);
		IKeyData GetAutoUnlockKeyProtector();
		string GetExternalKeyFileName(IKeyData gpKeyData);
		byte[] GetExternalKeyFromFile(string strPathToKey);
		/// <summary>
		/// Two overloads exist; this one also returns, through out, the ID of the protector the
		/// hardware test result relates to.
		/// </summary>
		HardwareTestResult.Enum GetHardwareTestStatus(out string protectorId);
		HardwareTestResult.Enum GetHardwareTestStatus();
	}
}

namespace BelreFen
{
	public interface IReadWriteVolume : IReadOnlyVolume
	{
		void DisableKeyProtectors();
		void EnableKeyProtectors();
		void DeleteKeyProtector(IKeyData gpProtectorToRemove);
		void DeleteKeyProtectors();
		void Encrypt(EncryptionMethodType.Enum EncryptionMethod, EncryptionFlags.Enum EncryptionFlags);
		void EncryptAfterHardwareTest(EncryptionMethodType.Enum EncryptionMethod, EncryptionFlags.Enum EncryptionFlags);
		void Decrypt();
		void PauseConversion();
		void ResumeConversion();
		void Lock([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bForceDismount);
		void UnlockWithExternalKey(byte[] arrayExternalKey);
		void UnlockWithNumericalPassword(string strNumericalPassword);
		IKeyData ProtectKeyWithNumericalPassword(string strFriendlyName, string strNumericalPassword);
		IKeyData ProtectKeyWithPassphrase(string strFriendlyName, System.Security.SecureString strPassphrase);
		IKeyData ProtectKeyWithExternalKey(string strFriendlyName, byte[] arrayExternalKey);
		IKeyData ProtectKeyWithTPM(string strFriendlyName, ITpmProfile TPMValidationProfile);
		IKeyData ProtectKeyWithTPMAndPIN(string strFriendlyName, ITpmProfile TPMValidationProfile, System.Security.SecureString strPIN);
		IKeyData ProtectKeyWithTPMAndStartupKey(string strFriendlyName, ITpmProfile TPMValidationProfile, byte[] arrayExternalKey);
		void SaveExternalKeyToFile(IKeyData gpKeyData, string strPath);
		void EnableAutoUnlock(IKeyData gpExternalKey);
		void DisableAutoUnlock();
		void ClearAllAutoUnlockKeys();
		/// <summary>
		/// The GpoConfig argument is a raw pointer, so callers need an unsafe context. The struct
		/// must stay at a fixed address for the whole call.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe bool IsPassphraseProtectorSupported(BitLockerOverseer.GpoConfig* gpoConfig, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isSystemVolume);
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe bool IsInputProtectorAllowed(BitLockerOverseer.GpoConfig* gpoConfig, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isSystemVolume);
		void SetHardwareTestInfo(IKeyData loginProtector);
		void ResetHardwareTestInfo();
	}
}

namespace WmiHermes
{
	internal partial class ProxyCollection : System.Collections.IEnumerable, System.IDisposable
	{
		/// <summary>
		/// Replaces the contents rather than appending, because Clear runs first; a null source
		/// leaves the collection empty. Each source item is cast to ManagementObject, so an item of
		/// any other type throws InvalidCastException partway through. Items added before that
		/// point remain in the collection.
		/// </summary>
		public void LoadProxies(System.Collections.ICollection gpSourceCollection)
		{
			this.Clear();
			if(gpSourceCollection != null)
			{
				System.Collections.IEnumerator enumerator = gpSourceCollection.GetEnumerator();
				// MoveNext is checked before the do/while, so an empty source adds nothing.
				// Otherwise the loop adds one proxy per item in enumeration order.
				if(enumerator.MoveNext())
				{
					do
					{
						this.m_Collection.Add(new BitLockerOverseer.WMIBitLockerProxy((System.Management.ManagementObject)enumerator.Current));
					}while(enumerator.MoveNext());
				}
				// Checks that every source item produced exactly one entry; for example, 3 objects
				// in gives Count 3. The check runs only because DEBUG is defined at the top of the
				// file.
				System.Diagnostics.Debug.Assert(this.m_Collection.Count == gpSourceCollection.Count);
			}
		}
	}
}

namespace WmiHermes
{
	internal partial class ReadOnlyVolumeCollection : System.Collections.IEnumerable, System.IDisposable
	{
		/// <summary>
		/// Same clear-then-fill pattern as LoadProxies, but it expects WMIBitLockerProxy items,
		/// such as those LoadProxies creates, and wraps each one in a BitLockerReadOnlyVolume.
		/// </summary>
		public void LoadReadOnlyVolumes(System.Collections.ICollection gpSourceCollection)
		{
			this.Clear();
			if(gpSourceCollection != null)
			{
				System.Collections.IEnumerator enumerator = gpSourceCollection.GetEnumerator();
				if(enumerator.MoveNext())
				{
					do
					{
						this.m_Collection.Add(new BitLockerOverseer.BitLockerReadOnlyVolume((BitLockerOverseer.WMIBitLockerProxy)enumerator.Current));
					}while(enumerator.MoveNext());
				}
				// A null source skips this assert, as in the other loaders; only non-null sources
				// are checked for a one-to-one count.
				System.Diagnostics.Debug.Assert(this.m_Collection.Count == gpSourceCollection.Count);
			}
		}
	}
}

namespace WmiHermes
{
	internal partial class ReadWriteVolumeCollection : System.Collections.IEnumerable, System.IDisposable
	{
		/// <summary>
		/// Builds BitLockerReadWriteVolume wrappers from proxy items. This is the writable
		/// counterpart of LoadReadOnlyVolumes, with the same null, empty and cast behaviour.
		/// </summary>
		public void LoadReadWriteVolumes(System.Collections.ICollection gpSourceCollection)
		{
			this.Clear();
			if(gpSourceCollection != null)
			{
				System.Collections.IEnumerator enumerator = gpSourceCollection.GetEnumerator();
				if(enumerator.MoveNext())
				{
					do
					{
						this.m_Collection.Add(new BitLockerOverseer.BitLockerReadWriteVolume((BitLockerOverseer.WMIBitLockerProxy)enumerator.Current));
					}while(enumerator.MoveNext());
				}
				// A count mismatch fails this debug assertion. With DEBUG defined, it is compiled
				// in alongside the one-to-one loop above.
				System.Diagnostics.Debug.Assert(this.m_Collection.Count == gpSourceCollection.Count);
			}
		}
	}
}
