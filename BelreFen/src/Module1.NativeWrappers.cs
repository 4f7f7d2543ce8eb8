/*
 * Gives the surrounding code typed access to native structures that sit at fixed byte offsets.
 * These include key protector records, key-data and volume wrappers that keep a GCHandle to a
 * managed object at offset 8, vectors of four- or eight-byte elements whose begin, end and
 * capacity-end words sit at offsets 0, 4 and 8, tree nodes, and the per-disk policy record. The
 * Load* methods copy strings out of the managed objects into wide-string slots inside each
 * wrapper, and the slot getters return pointers to those slots, so the slots hold managed data
 * only after the matching Load* call. The flag and status getters query the managed object again
 * on every call. ShowDialog wraps a dialog call and applies a time check to its result.
 */
using boost;
using boost.detail;
using std;
using BelreFen;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Returns 0 when pUI is null, without calling anything. Otherwise it returns cxh's result,
	/// except that a result of 3 or 4 becomes 5 when three things hold: the byte at offset 27 of
	/// the installer is set, the reply is not counted as timely, and cxs(pUI) returns false.
	/// </summary>
	internal unsafe static int ShowDialog(KeyProtectorInstaller* _This, UserInteraction* pUI, dt* Drv, SecureString InStr, int error, DialogType.Enum DialogType, DialogFlavor.Enum DialogFlavor, [MarshalAs(UnmanagedType.U1)] bool AskAgain, [MarshalAs(UnmanagedType.U1)] bool isRebootRequired, [MarshalAs(UnmanagedType.U1)] bool isPostponeAllowed)
	{
		int result = 0;
		// The start time is taken before cxh runs, so the measured span covers the whole dialog
		// call.
		DateTime started = DateTime.Now;
		if (pUI != null)
		{
			result = cxh(pUI, Drv, InStr, error, DialogType, DialogFlavor, AskAgain, isRebootRequired, isPostponeAllowed);
			DateTime finished = DateTime.Now;
			if ((4 == result || 3 == result) && *((byte*)_This + 27) != 0)
			{
				// A reply counts as timely only when the byte at offset 26 is set and at most five
				// minutes have passed. For example, a reply after 6 minutes, or any reply while
				// that byte is clear, is not timely and leads to the cxs check.
				bool answeredInTime = *((byte*)_This + 26) != 0 && !(finished.Subtract(started) > TimeSpan.FromMinutes(5.0));
				if (!answeredInTime && !cxs(pUI))
				{
					result = 5;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns false for protector type 1, and for type 2 when isAutoUnlock is true. Type 2 without
	/// auto-unlock and every other type give true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ckw(KeyProtectorType.Enum iKeyProtectorType, [MarshalAs(UnmanagedType.U1)] bool isAutoUnlock)
	{
		if (iKeyProtectorType != (KeyProtectorType.Enum)1)
		{
			if (iKeyProtectorType == (KeyProtectorType.Enum)2 && isAutoUnlock)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The first int of the node is a GCHandle stored as an IntPtr. Freeing it and then writing
	/// zero to the slot means GetReadWriteVolume or ckz must not be used on this node afterwards.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeReadWriteVolumeHandle(ns* _Pnode)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)_Pnode);
		handle.Free();
		*(int*)_Pnode = 0;
	}

	/// <summary>
	/// Turns the stored int back into a GCHandle and casts its target. A target of another type
	/// makes the cast throw InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static IReadWriteVolume GetReadWriteVolume(ns* _Pnode)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)_Pnode);
		return (IReadWriteVolume)handle.Target;
	}

	/// <summary>
	/// Does the same lookup as GetReadWriteVolume: the int at the start of the node becomes a
	/// GCHandle whose target is cast to IReadWriteVolume.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static IReadWriteVolume ckz(ns* _Pnode)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)_Pnode);
		return (IReadWriteVolume)handle.Target;
	}

	/// <summary>
	/// Returns null for any arguments, as does GetUntypedDeleter below.
	/// </summary>
	internal unsafe static void* GetDeleter(nt* __unnamed000, type_info* __unnamed001)
	{
		return null;
	}

	internal unsafe static void* GetUntypedDeleter(nt* __unnamed000)
	{
		return null;
	}

	/// <summary>
	/// Reads the int behind _Val and passes its value, with the same stream, to dpg.
	/// </summary>
	internal unsafe static void clp(ej* os, int* _Val)
	{
		dpg(os, *_Val);
	}

	/// <summary>
	/// Empties a wide string kept at the start of the record. The int at offset 20 is its capacity
	/// and the int at offset 16 is its length.
	/// </summary>
	internal unsafe static void DestroyKeyProtectorKind(KeyProtectorKind* _This)
	{
		KeyProtectorKind* capacity = (KeyProtectorKind*)((byte*)_This + 20);
		// A capacity of 8 or more means the first word holds a heap buffer, which is deleted.
		// Below 8 the characters are stored inside the record, so nothing is freed. Resetting the
		// capacity to 7, the length to 0 and the first character to 0 leaves an empty inline
		// string, so a second call frees nothing.
		if (8u <= (uint)(*(int*)capacity))
		{
			delete(*(int*)_This);
		}
		*(int*)capacity = 7;
		*(int*)((byte*)_This + 16) = 0;
		*(short*)_This = 0;
	}

	/// <summary>
	/// The protector type is read from offset 32 of the record, and GetProtectorUsage reads the
	/// usage from offset 28.
	/// </summary>
	internal unsafe static KeyProtectorType.Enum GetKeyProtectorType(KeyProtectorKind* _This)
	{
		return (KeyProtectorType.Enum)(*(int*)((byte*)_This + 32));
	}

	internal unsafe static KeyProtectorKind.ProtectorUsage GetProtectorUsage(KeyProtectorKind* _This)
	{
		return (KeyProtectorKind.ProtectorUsage)(*(int*)((byte*)_This + 28));
	}

	/// <summary>
	/// Returns true exactly when cme returns a non-null object for this volume; the object itself
	/// is dropped.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool cmd(KeyProtectorKind* _This, IReadOnlyVolume gpVolume)
	{
		return (object)cme(_This, gpVolume) != null;
	}

	/// <summary>
	/// Copies four strings from the managed key object (handle at offset 8) into wide-string slots
	/// 28 bytes apart, at offsets 12, 40, 68 and 96. These are the slots returned by GetId,
	/// GetFriendlyName, GetNumericalPassword and GetExternalKeyFileName.
	/// </summary>
	internal unsafe static void LoadKeyDataStrings(NativeKeyData* _This)
	{
		NativeKeyData* keyData = (NativeKeyData*)((byte*)_This + 8);
		CopyToWideString(GetKeyData((nx*)keyData).ID, (dt*)((byte*)_This + 12));
		CopyToWideString(GetKeyData((nx*)keyData).FriendlyName, (dt*)((byte*)_This + 40));
		// An ExternalException raised while reading the numerical password is swallowed. That slot
		// keeps whatever it held before, and the external key file name is still copied.
		try
		{
			CopyToWideString(GetKeyData((nx*)keyData).NumericalPassword, (dt*)((byte*)_This + 68));
		}
		catch (ExternalException)
		{
		}
		CopyToWideString(GetKeyData((nx*)((byte*)_This + 8)).ExternalKeyFileName, (dt*)((byte*)_This + 96));
	}

	/// <summary>
	/// Reads the type directly from the managed object, so it does not depend on LoadKeyDataStrings
	/// having run.
	/// </summary>
	internal unsafe static KeyProtectorType.Enum GetKeyProtectorType(NativeKeyData* pNativeKeyData)
	{
		return GetKeyData((nx*)((byte*)pNativeKeyData + 8)).Type;
	}

	/// <summary>
	/// Returns the address of the slot inside the record, not a copy, so the string is valid only
	/// while the record lives.
	/// </summary>
	internal unsafe static dt* GetId(NativeKeyData* _This)
	{
		return (dt*)((byte*)_This + 12);
	}

	internal unsafe static dt* GetFriendlyName(NativeKeyData* _This)
	{
		return (dt*)((byte*)_This + 40);
	}

	internal unsafe static dt* GetNumericalPassword(NativeKeyData* _This)
	{
		return (dt*)((byte*)_This + 68);
	}

	internal unsafe static dt* GetExternalKeyFileName(NativeKeyData* _This)
	{
		return (dt*)((byte*)_This + 96);
	}

	/// <summary>
	/// Releases a key-data handle the same way FreeReadWriteVolumeHandle does; the zeroed slot must
	/// not be passed to GetKeyData afterwards.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeKeyDataHandle(nx* _Pnode)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)_Pnode);
		handle.Free();
		*(int*)_Pnode = 0;
	}

	[SecuritySafeCritical]
	internal unsafe static IKeyData GetKeyData(nx* _Pnode)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)_Pnode);
		return (IKeyData)handle.Target;
	}

	/// <summary>
	/// Only a non-zero begin pointer leads to orphaning iterators and freeing the buffer. Zeroing
	/// begin, end and capacity-end afterwards leaves an empty vector, so a repeat call does
	/// nothing.
	/// </summary>
	internal unsafe static void TidyVector(nw* _This)
	{
		if (*(int*)_This != 0)
		{
			OrphanAll((_Container_base0*)_This);
			delete(*(int*)_This);
		}
		*(int*)_This = 0;
		*(int*)((byte*)_This + 4) = 0;
		*(int*)((byte*)_This + 8) = 0;
	}

	/// <summary>
	/// Appends one four-byte value at the end pointer (offset 4), growing the buffer first when end
	/// has reached capacity-end (offset 8).
	/// </summary>
	internal unsafe static void PushBackTpmLevel(lj* _This, TpmValidationLevel.Enum* _Val)
	{
		uint end = (uint)(*(int*)((byte*)_This + 4));
		// When _Val points into this vector's own elements, its index is computed before
		// EnsureCapacity, because growing may move the buffer. The value is then read again at
		// that index. For example, _Val at begin+8 gives index 2 and is read from the new begin+8.
		if ((uint)_Val < end && (uint)(*(int*)_This) <= (uint)_Val)
		{
			int index = ((int)_Val - *(int*)_This) >> 2;
			if ((int)end == *(int*)((byte*)_This + 8))
			{
				EnsureCapacity(_This, 1u);
			}
			TpmValidationLevel.Enum* source = (TpmValidationLevel.Enum*)(index * 4 + *(int*)_This);
			TpmValidationLevel.Enum* dest = (TpmValidationLevel.Enum*)(*(int*)((byte*)_This + 4));
			bool constructed = false;
			try
			{
				// A null destination skips the store, but end still advances by 4.
				if (dest != null)
				{
					*dest = *source;
				}
				constructed = true;
			}
			finally
			{
				// constructed stays false only if the store throws. In that case the finally block
				// passes dest to delete before the exception propagates.
				if (!constructed)
				{
					delete((void*)dest, (void*)dest);
				}
			}
			*(int*)((byte*)_This + 4) = *(int*)((byte*)_This + 4) + 4;
		}
		else
		{
			if ((int)end == *(int*)((byte*)_This + 8))
			{
				EnsureCapacity(_This, 1u);
			}
			TpmValidationLevel.Enum* dest = (TpmValidationLevel.Enum*)(*(int*)((byte*)_This + 4));
			bool constructed = false;
			try
			{
				if (dest != null)
				{
					*dest = *_Val;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)dest, (void*)dest);
				}
			}
			*(int*)((byte*)_This + 4) = *(int*)((byte*)_This + 4) + 4;
		}
	}

	internal unsafe static void Deallocate(ny* __unnamed000, byte* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Performs the same steps as PushBackTpmLevel, including re-reading a value that lives inside
	/// the vector after growth.
	/// </summary>
	internal unsafe static void AddTpmLevel(lj* _This, TpmValidationLevel.Enum* _Val)
	{
		uint end = (uint)(*(int*)((byte*)_This + 4));
		if ((uint)_Val < end && (uint)(*(int*)_This) <= (uint)_Val)
		{
			int index = ((int)_Val - *(int*)_This) >> 2;
			if ((int)end == *(int*)((byte*)_This + 8))
			{
				EnsureCapacity(_This, 1u);
			}
			TpmValidationLevel.Enum* source = (TpmValidationLevel.Enum*)(index * 4 + *(int*)_This);
			TpmValidationLevel.Enum* dest = (TpmValidationLevel.Enum*)(*(int*)((byte*)_This + 4));
			bool constructed = false;
			try
			{
				if (dest != null)
				{
					*dest = *source;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)dest, (void*)dest);
				}
			}
			*(int*)((byte*)_This + 4) = *(int*)((byte*)_This + 4) + 4;
		}
		else
		{
			if ((int)end == *(int*)((byte*)_This + 8))
			{
				EnsureCapacity(_This, 1u);
			}
			TpmValidationLevel.Enum* dest = (TpmValidationLevel.Enum*)(*(int*)((byte*)_This + 4));
			bool constructed = false;
			try
			{
				if (dest != null)
				{
					*dest = *_Val;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)dest, (void*)dest);
				}
			}
			*(int*)((byte*)_This + 4) = *(int*)((byte*)_This + 4) + 4;
		}
	}

	/// <summary>
	/// memmove allows the source and destination to overlap. The return value points just past the
	/// last byte written; for example, 12 bytes copied to p return p+12.
	/// </summary>
	internal unsafe static byte* MoveBytes(nw* __unnamed000, byte* _First, byte* _Last, byte* _Ptr)
	{
		uint byteCount = (uint)(_Last - _First);
		return (byte*)memmove((void*)_Ptr, (void*)_First, byteCount) + byteCount;
	}

	/// <summary>
	/// Subtracting the pointers gives an element count, so multiplying by 4 gives bytes; 3 levels
	/// move 12 bytes.
	/// </summary>
	internal unsafe static TpmValidationLevel.Enum* MoveTpmLevels(lj* __unnamed000, TpmValidationLevel.Enum* _First, TpmValidationLevel.Enum* _Last, TpmValidationLevel.Enum* _Ptr)
	{
		uint byteCount = (uint)((_Last - _First) * 4);
		return (TpmValidationLevel.Enum*)((byte*)memmove((void*)_Ptr, (void*)_First, byteCount) + byteCount);
	}

	/// <summary>
	/// Copies DeviceID, PersistentVolumeID and DriveLetter from the managed volume (handle at
	/// offset 8) into the slots at offsets 12, 40 and 68. GetDeviceId, GetPersistentVolumeId and
	/// GetDriveLetter return these slots.
	/// </summary>
	internal unsafe static void LoadVolumeStrings(NativeReadOnlyVolume* _This)
	{
		NativeReadOnlyVolume* volume = (NativeReadOnlyVolume*)((byte*)_This + 8);
		CopyToWideString(GetReadOnlyVolume((oc*)volume).DeviceID, (dt*)((byte*)_This + 12));
		CopyToWideString(GetReadOnlyVolume((oc*)volume).PersistentVolumeID, (dt*)((byte*)_This + 40));
		CopyToWideString(GetReadOnlyVolume((oc*)volume).DriveLetter, (dt*)((byte*)_This + 68));
	}

	/// <summary>
	/// This flag and the following volume getters query the managed volume on every call; they use
	/// no cached field.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsLocked(NativeReadOnlyVolume* _This)
	{
		return GetReadOnlyVolume((oc*)((byte*)_This + 8)).Locked;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsProtected(NativeReadOnlyVolume* _This)
	{
		return GetReadOnlyVolume((oc*)((byte*)_This + 8)).Protected;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsAutoUnlockEnabled(NativeReadOnlyVolume* _This)
	{
		return GetReadOnlyVolume((oc*)((byte*)_This + 8)).AutoUnlockEnabled;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsKeyProtectorAvailable(NativeReadOnlyVolume* _This, int iType)
	{
		return GetReadOnlyVolume((oc*)((byte*)_This + 8)).KeyProtectorAvailable;
	}

	internal unsafe static ProtectionType.Enum GetProtection(NativeReadOnlyVolume* _This)
	{
		return GetReadOnlyVolume((oc*)((byte*)_This + 8)).Protection;
	}

	/// <summary>
	/// The byte count filled in by GetConversionStatus is discarded; only the status is returned.
	/// </summary>
	internal unsafe static ConversionStatusType.Enum GetConversionStatus(NativeReadOnlyVolume* _This)
	{
		uint ByteCount = 0u;
		return GetReadOnlyVolume((oc*)((byte*)_This + 8)).GetConversionStatus(ref ByteCount);
	}

	internal unsafe static EncryptionMethodType.Enum GetEncryptionMethod(NativeReadOnlyVolume* _This)
	{
		return GetReadOnlyVolume((oc*)((byte*)_This + 8)).EncryptionMethod;
	}

	internal unsafe static dt* GetDeviceId(NativeReadOnlyVolume* _This)
	{
		return (dt*)((byte*)_This + 12);
	}

	internal unsafe static dt* GetPersistentVolumeId(NativeReadOnlyVolume* _This)
	{
		return (dt*)((byte*)_This + 40);
	}

	internal unsafe static dt* GetDriveLetter(NativeReadOnlyVolume* _This)
	{
		return (dt*)((byte*)_This + 68);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeReadOnlyVolumeHandle(oc* _Pnode)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)_Pnode);
		handle.Free();
		*(int*)_Pnode = 0;
	}

	[SecuritySafeCritical]
	internal unsafe static IReadOnlyVolume GetReadOnlyVolume(oc* _Pnode)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)_Pnode);
		return (IReadOnlyVolume)handle.Target;
	}

	/// <summary>
	/// Appends an eight-byte element using the allocator at offset 12. A value taken from the
	/// vector itself is handled as in PushBackTpmLevel, with the index in eight-byte units, so _Val
	/// at begin+16 gives index 2.
	/// </summary>
	internal unsafe static void PushBackKeyData(jy* _This, jv* _Val)
	{
		uint end = (uint)(*(int*)((byte*)_This + 4));
		if ((uint)_Val < end && (uint)(*(int*)_This) <= (uint)_Val)
		{
			uint index = (uint)(((int)_Val - *(int*)_This) >> 3);
			if ((int)end == *(int*)((byte*)_This + 8))
			{
				EnsureCapacity(_This, 1u);
			}
			// Copy-constructs the element found at the recomputed index into the slot at end. The
			// end pointer then moves forward by one element.
			ConstructCopy((ka*)((byte*)_This + 12), *(int*)((byte*)_This + 4), (int)(index * 8u) + *(int*)_This);
			*(int*)((byte*)_This + 4) = *(int*)((byte*)_This + 4) + 8;
		}
		else
		{
			if ((int)end == *(int*)((byte*)_This + 8))
			{
				EnsureCapacity(_This, 1u);
			}
			Construct((ka*)((byte*)_This + 12), *(int*)((byte*)_This + 4), _Val);
			*(int*)((byte*)_This + 4) = *(int*)((byte*)_This + 4) + 8;
		}
	}

	internal unsafe static void col(oh* __unnamed000)
	{
		cpm((oj*)__unnamed000);
	}

	/// <summary>
	/// Destroys only the PolicyDiskInfo that starts 4 bytes into the pair; the leading member is
	/// left as it is.
	/// </summary>
	internal unsafe static void DestroyDiskInfoPair(oi* __unnamed000)
	{
		DestroyPolicyDiskInfo((PolicyDiskInfo*)((byte*)__unnamed000 + 4));
	}

	/// <summary>
	/// Makes this vector hold a copy of _Right's elements and returns this. Assigning a vector to
	/// itself changes nothing.
	/// </summary>
	internal unsafe static lj* AssignTpmLevels(lj* _This, lj* _Right)
	{
		if (_This != _Right)
		{
			OrphanAll((_Container_base0*)_This);
			int rightEnd = *(int*)((byte*)_Right + 4);
			int rightBegin = *(int*)_Right;
			int count = (rightEnd - rightBegin) >> 2;
			// When _Right is empty, cng is called on this vector.
			if (count == 0)
			{
				cng(_This);
			}
			else
			{
				int begin = *(int*)_This;
				int size = (*(int*)((byte*)_This + 4) - begin) >> 2;
				// When this vector already holds at least count elements, the prefix is
				// overwritten and end is set to begin + count*4; the surplus old elements are
				// dropped.
				if ((uint)count <= (uint)size)
				{
					memmove((void*)begin, (void*)rightBegin, (uint)((rightEnd - rightBegin) >> 2 << 2));
					*(int*)((byte*)_This + 4) = ((*(int*)((byte*)_Right + 4) - *(int*)_Right) >> 2) * 4 + *(int*)_This;
				}
				else if ((uint)count <= (uint)((*(int*)((byte*)_This + 8) - begin) >> 2))
				{
					// When count fits in the capacity but exceeds the current size, the first size
					// elements overwrite the existing ones and the rest, from middle on, are
					// appended past the old end. For example, with size 2, capacity 4 and a source
					// of 3, two elements are overwritten and 4 more bytes are appended, moving end
					// by one element.
					TpmValidationLevel.Enum* middle = (TpmValidationLevel.Enum*)(size * 4 + rightBegin);
					CopyTpmLevels((TpmValidationLevel.Enum*)rightBegin, middle, (TpmValidationLevel.Enum*)begin);
					TpmValidationLevel.Enum* end = (TpmValidationLevel.Enum*)(*(int*)((byte*)_This + 4));
					uint tailBytes = (uint)(((*(int*)((byte*)_Right + 4) - (int)middle) >> 2) * 4);
					*(int*)((byte*)_This + 4) = (int)((byte*)memmove((void*)end, (void*)middle, tailBytes) + tailBytes);
				}
				else
				{
					// Otherwise the old buffer is freed and cdq is asked for newCount elements.
					// The elements are copied and end is updated only if cdq returns true.
					if (begin != 0)
					{
						delete(begin);
					}
					uint newCount = (uint)((*(int*)((byte*)_Right + 4) - *(int*)_Right) >> 2);
					if (cdq(_This, newCount))
					{
						*(int*)((byte*)_This + 4) = (int)CopyTpmLevels(_This, (TpmValidationLevel.Enum*)(*(int*)_Right), (TpmValidationLevel.Enum*)(*(int*)((byte*)_Right + 4)), (TpmValidationLevel.Enum*)(*(int*)_This));
					}
				}
			}
		}
		return _This;
	}

	/// <summary>
	/// Follows AssignTpmLevels step for step on a KeyProtectorType vector, with cpl for an empty
	/// source and chw for reallocation.
	/// </summary>
	internal unsafe static ll* AssignKeyProtectorTypes(ll* _This, ll* _Right)
	{
		if (_This != _Right)
		{
			OrphanAll((_Container_base0*)_This);
			int rightEnd = *(int*)((byte*)_Right + 4);
			int rightBegin = *(int*)_Right;
			int count = (rightEnd - rightBegin) >> 2;
			if (count == 0)
			{
				cpl(_This);
			}
			else
			{
				int begin = *(int*)_This;
				int size = (*(int*)((byte*)_This + 4) - begin) >> 2;
				if ((uint)count <= (uint)size)
				{
					memmove((void*)begin, (void*)rightBegin, (uint)((rightEnd - rightBegin) >> 2 << 2));
					*(int*)((byte*)_This + 4) = ((*(int*)((byte*)_Right + 4) - *(int*)_Right) >> 2) * 4 + *(int*)_This;
				}
				else if ((uint)count <= (uint)((*(int*)((byte*)_This + 8) - begin) >> 2))
				{
					KeyProtectorType.Enum* middle = (KeyProtectorType.Enum*)(size * 4 + rightBegin);
					CopyKeyProtectorTypes((KeyProtectorType.Enum*)rightBegin, middle, (KeyProtectorType.Enum*)begin);
					KeyProtectorType.Enum* end = (KeyProtectorType.Enum*)(*(int*)((byte*)_This + 4));
					uint tailBytes = (uint)(((*(int*)((byte*)_Right + 4) - (int)middle) >> 2) * 4);
					*(int*)((byte*)_This + 4) = (int)((byte*)memmove((void*)end, (void*)middle, tailBytes) + tailBytes);
				}
				else
				{
					if (begin != 0)
					{
						delete(begin);
					}
					uint newCount = (uint)((*(int*)((byte*)_Right + 4) - *(int*)_Right) >> 2);
					if (chw(_This, newCount))
					{
						*(int*)((byte*)_This + 4) = (int)CopyKeyProtectorTypes(_This, (KeyProtectorType.Enum*)(*(int*)_Right), (KeyProtectorType.Enum*)(*(int*)((byte*)_Right + 4)), (KeyProtectorType.Enum*)(*(int*)_This));
					}
				}
			}
		}
		return _This;
	}

	/// <summary>
	/// Deletes the head node, whose pointer is the word at offset 4.
	/// </summary>
	internal unsafe static void FreeHeadNode(op* __unnamed000)
	{
		delete(*(int*)((byte*)__unnamed000 + 4));
	}

	/// <summary>
	/// These node accessors assume this layout: left child at 0, parent at 4, right child at 8,
	/// stored value at 12, color byte at 92 and nil flag byte at 93.
	/// </summary>
	internal unsafe static oi* GetNodeValue(oq._Node* _Pnode)
	{
		return (oi*)((byte*)_Pnode + 12);
	}

	internal unsafe static void DeallocateNode(ou* __unnamed000, oq._Node* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// The word at offset 4 of the container is the head node, and the root is stored in the head's
	/// parent slot.
	/// </summary>
	internal unsafe static oq._Node** GetRootReference(oj* _This)
	{
		return (oq._Node**)(*(int*)((byte*)_This + 4) + 4);
	}

	internal unsafe static sbyte* GetColor(oq._Node* _Pnode)
	{
		return (sbyte*)((byte*)_Pnode + 92);
	}

	internal unsafe static sbyte* GetIsNil(oq._Node* _Pnode)
	{
		return (sbyte*)((byte*)_Pnode + 93);
	}

	internal unsafe static oq._Node** GetLeft(oq._Node* _Pnode)
	{
		return (oq._Node**)_Pnode;
	}

	internal unsafe static oq._Node** GetParent(oq._Node* _Pnode)
	{
		return (oq._Node**)((byte*)_Pnode + 4);
	}

	internal unsafe static oq._Node** GetRight(oq._Node* _Pnode)
	{
		return (oq._Node**)((byte*)_Pnode + 8);
	}

	/// <summary>
	/// Frees a subtree without rebalancing. It recurses into each right child and walks the left
	/// chain in a loop. It stops at any node whose nil byte (offset 93) is set, so a nil node is
	/// never freed here.
	/// </summary>
	internal unsafe static void EraseSubtree(oj* _This, oq._Node* _Rootnode)
	{
		oq._Node* node = _Rootnode;
		if (*((sbyte*)_Rootnode + 93) == 0)
		{
			do
			{
				EraseSubtree(_This, *(oq._Node**)((byte*)node + 8));
				node = *(oq._Node**)node;
				// The PolicyDiskInfo 4 bytes into the node's value is destroyed before the node
				// memory is deleted.
				oi* value = (oi*)((byte*)_Rootnode + 12);
				DestroyPolicyDiskInfo((PolicyDiskInfo*)((byte*)value + 4));
				delete((void*)_Rootnode);
				_Rootnode = node;
			}
			while (*((sbyte*)node + 93) == 0);
		}
	}

	/// <summary>
	/// Copies by element count times 4 and returns the end of the written destination range. The
	/// other CopyTpmLevels and CopyKeyProtectorTypes overloads do the same.
	/// </summary>
	internal unsafe static TpmValidationLevel.Enum* CopyTpmLevels(TpmValidationLevel.Enum* _First, TpmValidationLevel.Enum* _Last, TpmValidationLevel.Enum* _Dest)
	{
		uint byteCount = (uint)((_Last - _First) * 4);
		memmove((void*)_Dest, (void*)_First, byteCount);
		return (TpmValidationLevel.Enum*)((byte*)_Dest + byteCount);
	}

	internal unsafe static TpmValidationLevel.Enum* CopyTpmLevels(lj* __unnamed000, TpmValidationLevel.Enum* _First, TpmValidationLevel.Enum* _Last, TpmValidationLevel.Enum* _Ptr)
	{
		uint byteCount = (uint)((_Last - _First) * 4);
		return (TpmValidationLevel.Enum*)((byte*)memmove((void*)_Ptr, (void*)_First, byteCount) + byteCount);
	}

	internal unsafe static KeyProtectorType.Enum* CopyKeyProtectorTypes(KeyProtectorType.Enum* _First, KeyProtectorType.Enum* _Last, KeyProtectorType.Enum* _Dest)
	{
		uint byteCount = (uint)((_Last - _First) * 4);
		memmove((void*)_Dest, (void*)_First, byteCount);
		return (KeyProtectorType.Enum*)((byte*)_Dest + byteCount);
	}

	internal unsafe static KeyProtectorType.Enum* CopyKeyProtectorTypes(ll* __unnamed000, KeyProtectorType.Enum* _First, KeyProtectorType.Enum* _Last, KeyProtectorType.Enum* _Ptr)
	{
		uint byteCount = (uint)((_Last - _First) * 4);
		return (KeyProtectorType.Enum*)((byte*)memmove((void*)_Ptr, (void*)_First, byteCount) + byteCount);
	}

	/// <summary>
	/// Returns its argument unchanged.
	/// </summary>
	internal unsafe static oi* cqs(oi* _Val)
	{
		return _Val;
	}

	internal unsafe static void DestroyDiskInfoPair(om* _Alval, oi* _Pdest)
	{
		DestroyPolicyDiskInfo((PolicyDiskInfo*)((byte*)_Pdest + 4));
	}

	/// <summary>
	/// Copies the leading two-byte member and then copy-constructs the PolicyDiskInfo at offset 4
	/// with chi. A null destination constructs nothing.
	/// </summary>
	internal unsafe static void ConstructDiskInfoPair(om* _Alval, oi* _Pdest, oi* _Src)
	{
		oi* original = _Pdest;
		bool constructed = false;
		try
		{
			if (_Pdest != null)
			{
				*(ushort*)_Pdest = *(ushort*)_Src;
				chi((PolicyDiskInfo*)((byte*)_Pdest + 4), (PolicyDiskInfo*)((byte*)_Src + 4));
			}
			constructed = true;
		}
		finally
		{
			// Runs only when chi throws, passing the destination to delete before the exception
			// continues.
			if (!constructed)
			{
				delete((void*)original, (void*)_Pdest);
			}
		}
	}

	/// <summary>
	/// Copies a single recovery key type into the destination using the same construct-and-guard
	/// pattern.
	/// </summary>
	internal unsafe static void CopyConstructRecoveryKeyType(lr* _Alval, RecoveryKeyType.Enum* _Pdest, RecoveryKeyType.Enum* _Src)
	{
		RecoveryKeyType.Enum* original = _Pdest;
		bool constructed = false;
		try
		{
			if (_Pdest != null)
			{
				*_Pdest = *_Src;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)original, (void*)_Pdest);
			}
		}
	}

	/// <summary>
	/// PolicyDiskInfo fields are accessed at these offsets: drive letter 4, system flag 6,
	/// encryption method 8, encryption flags 12, TPM profile vector 16, crr block 32, protector
	/// type 48, protector-type vector 52, protection 68, the csa/csb flag 72 and auto-unlock 73.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U2)]
	internal unsafe static char GetDriveLetter(PolicyDiskInfo* _This)
	{
		return (char)(*(ushort*)((byte*)_This + 4));
	}

	/// <summary>
	/// The letter is stored through towupper, so setting 'c' makes GetDriveLetter return 'C'.
	/// </summary>
	internal unsafe static void SetDriveLetter(PolicyDiskInfo* _This, [MarshalAs(UnmanagedType.U2)] char cDriveLetter)
	{
		*(ushort*)((byte*)_This + 4) = towupper(cDriveLetter);
	}

	internal unsafe static EncryptionMethodType.Enum GetEncryptionMethod(PolicyDiskInfo* _This)
	{
		return (EncryptionMethodType.Enum)(*(int*)((byte*)_This + 8));
	}

	internal unsafe static void SetEncryptionMethod(PolicyDiskInfo* _This, EncryptionMethodType.Enum EncMethod)
	{
		*(int*)((byte*)_This + 8) = (int)EncMethod;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsSystemVolume(PolicyDiskInfo* _This)
	{
		return *((byte*)_This + 6) != 0;
	}

	internal unsafe static void SetSystemVolume(PolicyDiskInfo* _This, [MarshalAs(UnmanagedType.U1)] bool system)
	{
		*(bool*)((byte*)_This + 6) = system;
	}

	internal unsafe static EncryptionFlags.Enum GetEncryptionFlags(PolicyDiskInfo* _This)
	{
		return (EncryptionFlags.Enum)(*(int*)((byte*)_This + 12));
	}

	internal unsafe static void SetEncryptionFlags(PolicyDiskInfo* _This, EncryptionFlags.Enum EncFlags)
	{
		*(int*)((byte*)_This + 12) = (int)EncFlags;
	}

	/// <summary>
	/// True when the TPM vector's end word (offset 20) minus its begin word (offset 16) covers at
	/// least one four-byte element.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasTpmProfile(PolicyDiskInfo* _This)
	{
		return ((*(int*)((byte*)_This + 20) - *(int*)((byte*)_This + 16)) >> 2) != 0;
	}

	internal unsafe static lj* GetTpmProfile(PolicyDiskInfo* _This)
	{
		return (lj*)((byte*)_This + 16);
	}

	/// <summary>
	/// Goes through AssignTpmLevels, so passing the record's own profile leaves it unchanged.
	/// </summary>
	internal unsafe static void SetTpmProfile(PolicyDiskInfo* _This, lj* Profile)
	{
		lj* pDestTPMProfile = (lj*)((byte*)_This + 16);
		AssignTpmLevels(pDestTPMProfile, Profile);
	}

	/// <summary>
	/// Returns the address of the block at offset 32, not a copy.
	/// </summary>
	internal unsafe static li* crr(PolicyDiskInfo* _This)
	{
		return (li*)((byte*)_This + 32);
	}

	internal unsafe static KeyProtectorType.Enum GetKeyProtectorType(PolicyDiskInfo* _This)
	{
		return (KeyProtectorType.Enum)(*(int*)((byte*)_This + 48));
	}

	internal unsafe static void SetKeyProtectorType(PolicyDiskInfo* _This, KeyProtectorType.Enum Protector)
	{
		*(int*)((byte*)_This + 48) = (int)Protector;
	}

	/// <summary>
	/// Replaces the protector-type vector at offset 52 through AssignKeyProtectorTypes, with the
	/// same reuse or reallocation rules.
	/// </summary>
	internal unsafe static void SetKeyProtectorTypes(PolicyDiskInfo* _This, ll* Protectors)
	{
		ll* pDestKeyProtectors = (ll*)((byte*)_This + 52);
		AssignKeyProtectorTypes(pDestKeyProtectors, Protectors);
	}

	internal unsafe static ProtectionType.Enum GetProtection(PolicyDiskInfo* _This)
	{
		return (ProtectionType.Enum)(*(int*)((byte*)_This + 68));
	}

	internal unsafe static void SetProtection(PolicyDiskInfo* _This, ProtectionType.Enum Protection)
	{
		*(int*)((byte*)_This + 68) = (int)Protection;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool crz(PolicyDiskInfo* _This)
	{
		return *((byte*)_This + 72) != 0;
	}

	/// <summary>
	/// Sets the flag byte at 72 and forces the protector type to 2.
	/// </summary>
	internal unsafe static void csa(PolicyDiskInfo* _This)
	{
		*((sbyte*)_This + 72) = 1;
		*(int*)((byte*)_This + 48) = 2;
	}

	/// <summary>
	/// If the type is still 2 and the flag is set, the type becomes 11; the flag is cleared in
	/// every case. Calling csa then csb leaves type 11, while csb alone leaves the type unchanged.
	/// </summary>
	internal unsafe static void csb(PolicyDiskInfo* _This)
	{
		if (2 == *(int*)((byte*)_This + 48) && *((byte*)_This + 72) != 0)
		{
			*(int*)((byte*)_This + 48) = 11;
		}
		*((sbyte*)_This + 72) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsAutoUnlockAllowed(PolicyDiskInfo* _This)
	{
		return *((byte*)_This + 73) != 0;
	}

	internal unsafe static void SetAutoUnlockAllowed(PolicyDiskInfo* _This, [MarshalAs(UnmanagedType.U1)] bool isAutoUnlockAllowed)
	{
		*(bool*)((byte*)_This + 73) = isAutoUnlockAllowed;
	}

	/// <summary>
	/// True when the state word at offset 4 is 2, 3 or 7. The unsigned subtraction covers 2 and 3
	/// in one test: state 1 gives 0xFFFFFFFF, which is greater than 1, so the result is false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool csq(ServerNotifier* _This)
	{
		int state = *(int*)((byte*)_This + 4);
		return (uint)(state - 2) <= 1u || state == 7;
	}
}
