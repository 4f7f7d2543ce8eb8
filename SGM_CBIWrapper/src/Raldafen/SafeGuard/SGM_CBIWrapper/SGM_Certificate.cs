/*
 * Wraps a certificate handle from an ICbiWrapper instance and caches its attributes as read-only
 * properties. Three static factories each obtain a handle, read its attribute table and pass that
 * table to ApplyAttributes. They take the handle from the caller, import a PKCS#7 blob into a
 * temporary store, or create a certificate in a given store. Instance operations forward
 * KeyHandleField to the wrapper and return its uint status, or InvalidHandle when the handle is
 * zero. Dispose releases the handle and any owned store once, then zeroes both, so later calls
 * report InvalidHandle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Raldafen.SafeGuard.SGM_CBIWrapper;

public partial class SGM_Certificate : ISGM_Certificate, IDisposable
{
	private byte[] P7BlobField;
	/// <summary>
	/// The certificate handle passed to every wrapper call. Zero means there is no handle or it was
	/// already released, and each instance operation checks for that.
	/// </summary>
	private uint KeyHandleField;
	private string SubjectField;
	private string IssuerField;
	private string SerialField;
	/// <summary>
	/// Typed as ValueType so that null can mean "not set"; every constructor here assigns null.
	/// </summary>
	private ValueType StartTimeField;
	private ValueType EndTimeField;
	private KeyUsageFlag KeyUsageField;
	private bool IsCaCertField;
	private bool HasPrivKeyField;
	private string CommonNameField;
	private string CertStringField;
	private List<ISGM_CertificateExtension> ExtensionsField;
	private ICbiWrapper WrapperField;
	/// <summary>
	/// When true, ReleaseHandles frees KeyHandleField. Only LoadByHandle and Create set it, from
	/// their autoFreeHandle argument.
	/// </summary>
	private bool AutoFreeHandleField;
	/// <summary>
	/// When true, ReleaseHandles closes and frees StoreHandleField. Only the constructor that takes
	/// an attribute table sets it.
	/// </summary>
	private bool OwnsStoreField;
	private uint StoreHandleField;
	private bool DisposedField;
	private const string SubjectKey = "Subject";
	private const string SerialNumberKey = "SerialNumber";
	private const string IssuerKey = "Issuer";
	private const string EndTimeKey = "EndTime";
	private const string StartTimeKey = "StartTime";
	private const string CommonNameKey = "CommonName";
	private const string KeyUsageKey = "KeyUsage";
	private const string IsCaCertKey = "IsCACert";
	private const string HasPrivKeyKey = "HasPrivKey";

	public virtual byte[] P7Blob => P7BlobField;

	public virtual uint KeyHandle => KeyHandleField;

	public virtual string Subject => SubjectField;

	public virtual string Issuer => IssuerField;

	public virtual string Serial => SerialField;

	public virtual ValueType StartTime => StartTimeField;

	public virtual ValueType EndTime => EndTimeField;

	public virtual KeyUsageFlag KeyUsage => KeyUsageField;

	public virtual bool IsCaCert
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return IsCaCertField;
		}
	}

	public virtual bool HasPrivateKey
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return HasPrivKeyField;
		}
	}

	public virtual string CommonName => CommonNameField;

	public virtual string CertificateString => CertStringField;

	public virtual List<ISGM_CertificateExtension> Extensions => ExtensionsField;

	/// <summary>
	/// Defaults autoFreeHandle to true, so disposing the result also frees the caller's handle.
	/// </summary>
	public static SGM_Certificate LoadByHandle(out uint errorCode, uint certHandle, ICbiWrapper wrapper)
	{
		return LoadByHandle(out errorCode, certHandle, autoFreeHandle: true, wrapper);
	}

	/// <summary>
	/// Builds the object around the caller's handle before asking the wrapper for attributes. On
	/// failure the object is dropped and null is returned, with the wrapper's status in errorCode.
	/// This constructor leaves OwnsStoreField false, so Dispose never touches a store for these
	/// instances.
	/// </summary>
	public static SGM_Certificate LoadByHandle(out uint errorCode, uint certHandle, [MarshalAs(UnmanagedType.U1)] bool autoFreeHandle, ICbiWrapper wrapper)
	{
		Hashtable attributes = new Hashtable();
		SGM_Certificate certificate = new SGM_Certificate(wrapper, certHandle);
		CbiErrorCode result = (CbiErrorCode)certificate.WrapperField.CBIWCertGetAttributes(certHandle, attributes);
		if (result == CbiErrorCode.Ok)
		{
			certificate.ApplyAttributes(attributes);
			// Applied only on success. On failure no object is returned, so certHandle stays with
			// the caller and nothing here frees it.
			certificate.AutoFreeHandleField = autoFreeHandle;
		}
		else
		{
			certificate = null;
		}
		errorCode = (uint)result;
		return certificate;
	}

	public static SGM_Certificate LoadByP7Blob(out uint errorCode, byte[] p7Blob, ICbiWrapper wrapper)
	{
		// The certificate lives in a temporary store created here. Each later failure path closes
		// and then frees this store before returning null.
		CbiErrorCode result = (CbiErrorCode)wrapper.CBIWStoreCreate("", SGM_CBIWrapper.cCertStoreCreation_Temp, out var storeHdl);
		if (result != CbiErrorCode.Ok)
		{
			errorCode = (uint)result;
			return null;
		}
		result = (CbiErrorCode)wrapper.CBIWPKCS7Import(storeHdl, p7Blob, 0u);
		if (result != CbiErrorCode.Ok)
		{
			wrapper.CBIWStoreClose(storeHdl);
			wrapper.CBIWFreeHandle(storeHdl);
			errorCode = (uint)result;
			return null;
		}
		Hashtable findParams = new Hashtable();
		// Every search field is passed as zero or an empty string. The 1u argument below has the
		// same value as EnumFlag.First.
		findParams.Add(SGM_CBIWrapper.FindParams_Flags, 0u);
		findParams.Add(SGM_CBIWrapper.FindParams_Subject, "");
		findParams.Add(SGM_CBIWrapper.FindParams_Issuer, "");
		findParams.Add(SGM_CBIWrapper.FindParams_SerialNumber, "");
		findParams.Add(SGM_CBIWrapper.FindParams_KeyUsage, 0u);
		result = (CbiErrorCode)wrapper.CBIWStoreEnumCertificates(storeHdl, 1u, findParams, out var foundCertHdl);
		if (result != CbiErrorCode.Ok)
		{
			wrapper.CBIWStoreClose(storeHdl);
			wrapper.CBIWFreeHandle(storeHdl);
			errorCode = (uint)result;
			return null;
		}
		Hashtable attributes = new Hashtable();
		result = (CbiErrorCode)wrapper.CBIWCertGetAttributes(foundCertHdl, attributes);
		if (result == CbiErrorCode.Ok)
		{
			// On success the store passes to the certificate, which owns it through OwnsStoreField
			// and closes it on Dispose. AutoFreeHandleField stays false, so the found certificate
			// handle itself is not freed there.
			SGM_Certificate certificate = new SGM_Certificate(wrapper, foundCertHdl, attributes);
			certificate.StoreHandleField = storeHdl;
			errorCode = 0u;
			return certificate;
		}
		wrapper.CBIWStoreClose(storeHdl);
		wrapper.CBIWFreeHandle(storeHdl);
		errorCode = (uint)result;
		return null;
	}

	/// <summary>
	/// Creates a certificate from htAttributes in storeHdl, then reads its attributes back.
	/// errorCode holds the status of the last wrapper call made, so a failure after creation
	/// reports the attribute read's code and returns null.
	/// </summary>
	public static SGM_Certificate Create(out uint errorCode, Hashtable htAttributes, uint storeHdl, [MarshalAs(UnmanagedType.U1)] bool autoFreeHandle, ICbiWrapper wrapper)
	{
		SGM_Certificate certificate = null;
		Hashtable attributes = new Hashtable();
		CbiErrorCode result = (CbiErrorCode)wrapper.CBIWCertCreate(htAttributes, storeHdl, out var certHdl);
		errorCode = (uint)result;
		if (result == CbiErrorCode.Ok)
		{
			result = (CbiErrorCode)wrapper.CBIWCertGetAttributes(certHdl, attributes);
			errorCode = (uint)result;
			if (result == CbiErrorCode.Ok)
			{
				certificate = new SGM_Certificate(wrapper, certHdl, attributes);
				certificate.AutoFreeHandleField = autoFreeHandle;
			}
		}
		return certificate;
	}

	/// <summary>
	/// Returns InvalidHandle for a zero handle without calling the wrapper. verifyTime is passed by
	/// ref, so the wrapper can change the caller's value.
	/// </summary>
	public virtual uint Verify(CertVerifyFlag flags, ref DateTime verifyTime)
	{
		uint handle = KeyHandleField;
		if (handle == 0)
		{
			return (uint)CbiErrorCode.InvalidHandle;
		}
		return WrapperField.CBIWCertVerify(handle, (uint)flags, ref verifyTime);
	}

	public virtual uint Verify(CertVerifyFlag flags)
	{
		// Uses local time from DateTime.Now, not UTC.
		DateTime verifyTime = DateTime.Now;
		return Verify(flags, ref verifyTime);
	}

	public virtual uint PKCS7Export(out byte[] pkcs7Blob, PKCS7ExportFlag flags)
	{
		// Cleared first, so pkcs7Blob is null on every failure path.
		pkcs7Blob = null;
		if (KeyHandleField == 0)
		{
			return (uint)CbiErrorCode.InvalidHandle;
		}
		ArrayList arrayList = new ArrayList();
		CbiErrorCode result = (CbiErrorCode)WrapperField.CBIWPKCS7Export(KeyHandleField, arrayList, (uint)flags);
		if (result == CbiErrorCode.Ok)
		{
			// ToArray(typeof(byte)) requires every element to be a boxed byte; an element of any
			// other type throws InvalidCastException.
			pkcs7Blob = (byte[])arrayList.ToArray(typeof(byte));
		}
		return (uint)result;
	}

	public virtual uint ExportToToken(uint slotId)
	{
		uint handle = KeyHandleField;
		if (handle == 0)
		{
			return (uint)CbiErrorCode.InvalidHandle;
		}
		return WrapperField.CBIWCertExportToToken(handle, slotId);
	}

	public virtual uint GetIntendedKeyUsage(out KeyUsageFlag keyUsage)
	{
		// keyUsage stays at its default (zero) for a zero handle or a wrapper failure. It is set
		// only from a successful call.
		keyUsage = default(KeyUsageFlag);
		uint handle = KeyHandleField;
		if (handle == 0)
		{
			return (uint)CbiErrorCode.InvalidHandle;
		}
		uint usage = 0u;
		CbiErrorCode result = (CbiErrorCode)WrapperField.CBIWCertGetIntendedKeyUsage(handle, out usage);
		if (result == CbiErrorCode.Ok)
		{
			keyUsage = (KeyUsageFlag)usage;
		}
		return (uint)result;
	}

	public virtual uint GetSlotId(out uint slotId)
	{
		// Zeroed first so slotId is defined even when the handle is zero and the wrapper is never
		// called.
		slotId = 0u;
		uint handle = KeyHandleField;
		if (handle == 0)
		{
			return (uint)CbiErrorCode.InvalidHandle;
		}
		return WrapperField.CBIWCertGetSlotId(handle, out slotId);
	}

	/// <summary>
	/// The target store handle is passed straight through; this object's own handle and store
	/// fields are left unchanged.
	/// </summary>
	public virtual uint Move(uint storeHdl)
	{
		uint handle = KeyHandleField;
		if (handle == 0)
		{
			return (uint)CbiErrorCode.InvalidHandle;
		}
		return WrapperField.CBIWCertMove(handle, storeHdl);
	}

	public virtual uint Copy(uint storeHdl)
	{
		uint handle = KeyHandleField;
		if (handle == 0)
		{
			return (uint)CbiErrorCode.InvalidHandle;
		}
		return WrapperField.CBIWCertCopy(handle, storeHdl);
	}

	/// <summary>
	/// Used for certificates that the factories found or created. It applies the attribute table
	/// and marks the store as owned, but leaves P7BlobField and StoreHandleField at their defaults.
	/// </summary>
	private SGM_Certificate(ICbiWrapper wrapper, uint certHandle, Hashtable attrs)
	{
		WrapperField = wrapper;
		KeyHandleField = certHandle;
		SubjectField = null;
		IssuerField = null;
		SerialField = null;
		StartTimeField = null;
		EndTimeField = null;
		KeyUsageField = KeyUsageFlag.Useless;
		IsCaCertField = false;
		HasPrivKeyField = false;
		CommonNameField = null;
		CertStringField = null;
		ExtensionsField = null;
		AutoFreeHandleField = false;
		ApplyAttributes(attrs);
		OwnsStoreField = true;
	}

	private SGM_Certificate(ICbiWrapper wrapper, uint certHandle)
	{
		WrapperField = wrapper;
		P7BlobField = null;
		KeyHandleField = certHandle;
		SubjectField = null;
		IssuerField = null;
		SerialField = null;
		StartTimeField = null;
		EndTimeField = null;
		KeyUsageField = KeyUsageFlag.Useless;
		IsCaCertField = false;
		HasPrivKeyField = false;
		CommonNameField = null;
		CertStringField = null;
		ExtensionsField = null;
		AutoFreeHandleField = false;
	}

	/// <summary>
	/// Creates an instance with a zero handle, so every instance operation on it returns
	/// InvalidHandle.
	/// </summary>
	private SGM_Certificate(ICbiWrapper wrapper)
	{
		WrapperField = wrapper;
		P7BlobField = null;
		KeyHandleField = 0u;
		SubjectField = null;
		IssuerField = null;
		SerialField = null;
		StartTimeField = null;
		EndTimeField = null;
		KeyUsageField = KeyUsageFlag.Useless;
		IsCaCertField = false;
		HasPrivKeyField = false;
		CommonNameField = null;
		CertStringField = null;
		ExtensionsField = null;
		AutoFreeHandleField = false;
	}

	/// <summary>
	/// Runs at most once, because DisposedField guards repeated calls. Zeroing both handles makes
	/// later operations return InvalidHandle instead of reusing a freed handle.
	/// </summary>
	private void ReleaseHandles()
	{
		if (!DisposedField)
		{
			if (AutoFreeHandleField)
			{
				WrapperField.CBIWFreeHandle(KeyHandleField);
			}
			if (OwnsStoreField)
			{
				// The store is closed before its handle is freed, the same order the factories use
				// on failure.
				WrapperField.CBIWStoreClose(StoreHandleField);
				WrapperField.CBIWFreeHandle(StoreHandleField);
			}
			KeyHandleField = 0u;
			StoreHandleField = 0u;
			DisposedField = true;
		}
	}

	/// <summary>
	/// With explicitExec false nothing is released, so handles are freed only through Dispose().
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool explicitExec)
	{
		if (explicitExec)
		{
			ReleaseHandles();
		}
	}

	public void Dispose()
	{
		Dispose(explicitExec: true);
		// Stops finalization for this object once its handles have been released.
		GC.SuppressFinalize(this);
	}
}
