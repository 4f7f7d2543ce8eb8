/*
 * Holds helpers for policy and key handling. These are a padded string builder, adapters that
 * dereference a value and write it to a stream, construction and growth helpers for vectors of
 * key-data shared pointers, protector types and TPM levels, tree helpers, and sort helpers over
 * disk-info pointer pairs. The vector helpers share one layout: begin, end and capacity-end words
 * at offsets 0, 4 and 8, with an allocator at offset 12. A SecureString helper copies the secret
 * into a managed string. A hardware-test protector installer records the installed key file name
 * in the registry. A static flag tracks a pending workaround.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32;
using boost;
using boost.detail;
using boost.io.detail;
using BelreFen;
using sgtelemetry;
using std;
using std.tr1;
using WindowsDetector;

internal partial class Module1 {
	/// <summary>
	/// Rebuilds res from size characters at beg, an optional single prefix character, and fill
	/// characters that pad the result to width w.
	/// </summary>
	internal static unsafe void MakeString(
		dt* res,
		char* beg,
		uint size,
		long w,
		[MarshalAs(UnmanagedType.U2)] char fill_char,
		int f,
		[MarshalAs(UnmanagedType.U2)] char prefix_space,
		[MarshalAs(UnmanagedType.U1)] bool center
	) {
		Resize(res, 0u);
		// Padding is applied only when w is positive and larger than size; otherwise just the
		// prefix and the text are written and w has no effect.
		if (w > 0L && (uint)w > size) {
			long prefixLength;
			if (prefix_space != 0) {
				prefixLength = 1L;
			} else {
				prefixLength = 0L;
			}
			// The prefix counts toward the width: w 10, size 5 and a prefix leave 4 fill
			// characters.
			long padding = w - size - prefixLength;
			long after = 0L;
			long before = 0L;
			Reserve(res, (uint)w);
			// Centering puts the smaller half after the text, so padding 3 gives 1 after and 2
			// before. Otherwise bit 64 of f puts all padding after the text, and without it all
			// padding goes before.
			if (center) {
				after = padding / 2L;
				before = padding - after;
			} else if ((f & 64) != 0) {
				after = padding;
			} else {
				before = padding;
			}
			// The pieces are written in the order leading fill, prefix, text, trailing fill, so
			// the prefix sits directly against the text.
			if (before != 0L) {
				Append(res, (uint)before, fill_char);
			}
			if (prefix_space != 0) {
				Append(res, 1u, prefix_space);
			}
			if (size != 0u) {
				Append(res, beg, size);
			}
			if (after != 0L) {
				Append(res, (uint)after, fill_char);
			}
		} else {
			uint prefixLength;
			if (prefix_space != 0) {
				prefixLength = 1u;
			} else {
				prefixLength = 0u;
			}
			Reserve(res, prefixLength + size);
			if (prefix_space != 0) {
				Append(res, 1u, prefix_space);
			}
			if (size != 0u) {
				Append(res, beg, size);
			}
		}
	}

	/// <summary>
	/// This and the other Write* adapters dereference the pointer and forward the value to the
	/// stream.
	/// </summary>
	internal static unsafe void WriteInt(ej* os, int* x) {
		WriteValue(os, *x);
	}

	internal static unsafe void WriteCString(ej* os, sbyte** x) {
		WriteText(os, *x);
	}

	internal static unsafe void WriteWideString(ej* os, dt* x) {
		WriteString(os, x);
	}

	internal static unsafe void WriteChar(ej* os, char* x) {
		WriteText(os, *x);
	}

	internal static unsafe void WriteUInt(ej* os, uint* x) {
		WriteValue(os, *x);
	}

	/// <summary>
	/// Copies _Src into the slot at _Pdest; a null slot is skipped. The finally block passes the
	/// slot to delete only when CopyFormatItem throws.
	/// </summary>
	internal static unsafe void ConstructFormatItem(gv* _Alval, gu* _Pdest, gu* _Src) {
		var constructed = false;
		try {
			if (_Pdest != null) {
				CopyFormatItem(_Pdest, _Src);
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(_Pdest, _Pdest);
			}
		}
	}

	internal static unsafe void CopyConstructFormatItem(gv* _Alval, gu* _Pdest, gu* _Src) {
		var constructed = false;
		try {
			if (_Pdest != null) {
				CopyFormatItem(_Pdest, _Src);
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(_Pdest, _Pdest);
			}
		}
	}

	internal static unsafe void DisposeDeleter(hg* self) {
	}

	/// <summary>
	/// Returns the address 16 bytes past self rather than null.
	/// </summary>
	internal static unsafe void* GetUntypedDeleter(hg* self) {
		return (void*)((nint)self + 16);
	}

	internal static unsafe void* GetDeleter(hh* self, type_info* type) {
		return null;
	}

	internal static unsafe void* GetUntypedDeleter(hh* self) {
		return null;
	}

	internal static unsafe void* GetDeleter(hi* self, type_info* type) {
		return null;
	}

	internal static unsafe void* GetUntypedDeleter(hi* self) {
		return null;
	}

	/// <summary>
	/// Drops one strong reference; DestroyWeakTelemetryPointer below drops one weak reference.
	/// </summary>
	internal static unsafe void DestroyTelemetryPointer(jw* self) {
		DecrementReference((kb*)self);
	}

	internal static unsafe void DestroyWeakTelemetryPointer(jx* self) {
		DecrementWeakReference((kc*)self);
	}

	/// <summary>
	/// Zeroes its own three words first, so TidyKeyDataVector sees an empty vector and frees
	/// nothing. It then takes over _Right's buffer and zeroes _Right, leaving exactly one owner.
	/// </summary>
	internal static unsafe jy* MoveConstructKeyDataVector(jy* self, jy* _Right) {
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
		if (self != _Right) {
			TidyKeyDataVector(self);
			SwapAll((_Container_base0*)self, (_Container_base0*)_Right);
			*(int*)self = *(int*)_Right;
			*(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
			*(int*)((nint)self + 8) = *(int*)((nint)_Right + 8);
			*(int*)_Right = 0;
			*(int*)((nint)_Right + 4) = 0;
			*(int*)((nint)_Right + 8) = 0;
		}
		return self;
	}

	internal static unsafe void DestroyKeyDataVector(jy* self) {
		TidyKeyDataVector(self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool KeyDataIteratorsDiffer(jt* self, jt* _Right) {
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// Each eight-byte element is released through DestroySharedPointer before the buffer is
	/// deleted, so every held object loses one reference.
	/// </summary>
	internal static unsafe void TidyKeyDataVector(jy* self) {
		if (*(int*)self != 0) {
			OrphanAll((_Container_base0*)self);
			var last = *(jv**)((nint)self + 4);
			for (var current = *(jv**)self; current != last; current = (jv*)((nint)current + 8)) {
				DestroySharedPointer(current);
			}
			delete(*(void**)self);
		}
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
	}

	internal static unsafe void DeallocateKeyData(ka* self, jv* _Ptr, uint count) {
		delete(_Ptr);
	}

	/// <summary>
	/// Builds a strong pointer from a weak one. The result stays empty unless the counter exists
	/// and IncrementIfNotZero succeeds, that is, unless the count had already reached zero.
	/// </summary>
	internal static unsafe jw* ConstructFromWeak(jw* self, jx* _Other, void** unused) {
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		var counter = *(_Ref_count_base**)((nint)_Other + 4);
		var telemetryEvent = *(TelemetryEvent**)_Other;
		if (counter != null && IncrementIfNotZero(counter)) {
			ResetPointer((kb*)self, telemetryEvent, counter);
		}
		return self;
	}

	/// <summary>
	/// Moves the elements into uninitialized storage at _Ptr using the allocator at offset 12.
	/// </summary>
	internal static unsafe jv* MoveKeyData(jy* self, jv* _First, jv* _Last, jv* _Ptr) {
		var category = default(_Nonscalar_ptr_iterator_tag);
		return UninitializedMove(_First, _Last, _Ptr, (ka*)((nint)self + 12), 0, category);
	}

	internal static unsafe void WriteKeyProtectorType(ej* os, KeyProtectorType.Enum* x) {
		WriteEnum(os, *(int*)x);
	}

	internal static unsafe void WriteBool(ej* os, bool* x) {
		WriteValue(os, *x);
	}

	/// <summary>
	/// Returns false when the words at offsets 8 and 12 are equal, and true otherwise.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasVolumes(DiskPolicyApplier* self) {
		var result = true;
		if (*(int*)((nint)self + 8) == *(int*)((nint)self + 12)) {
			result = false;
		}

		return result;
	}

	internal static unsafe void ActivateTpmIfRequired(DiskPolicyApplier* self, IReadWriteVolume gpVolume,
		[MarshalAs(UnmanagedType.U1)] bool isPostponeAllowed, [MarshalAs(UnmanagedType.U1)] bool tpmActivationRequired) {
		if (tpmActivationRequired) {
			ActivateTpm(self, gpVolume, isPostponeAllowed);
		}
	}

	/// <summary>
	/// Reads the byte at offset 41 of the applier.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsStateFlagSet(DiskPolicyApplier* self) {
		return *(byte*)((nint)self + 41) != 0;
	}

	/// <summary>
	/// Frees the buffer and zeroes the three words. DestroyTpmLevels, TidyKeyProtectorTypes and
	/// DestroyKeyProtectorTypes do the same.
	/// </summary>
	internal static unsafe void TidyTpmLevels(lj* self) {
		if (*(int*)self != 0) {
			OrphanAll((_Container_base0*)self);
			delete(*(void**)self);
		}

		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
	}

	/// <summary>
	/// Applies the same steps as the TPM level push, re-reading a value that lies inside the vector
	/// at its saved index after growth.
	/// </summary>
	internal static unsafe void PushBackKeyProtectorType(ll* self, KeyProtectorType.Enum* _Val) {
		var end = (uint)*(int*)((nint)self + 4);
		var valueInside = (nuint)_Val < end && (uint)*(int*)self <= (nuint)_Val;
		if (valueInside) {
			nint index = ((nint)_Val - *(int*)self) >> 2;
			if ((int)end == *(int*)((nint)self + 8)) {
				EnsureCapacity(self, 1u);
			}
			var source = (KeyProtectorType.Enum*)(index * 4 + *(int*)self);
			var destination = *(KeyProtectorType.Enum**)((nint)self + 4);
			var constructed = false;
			try {
				if (destination != null) {
					*(int*)destination = *(int*)source;
				}
				constructed = true;
			} finally {
				if (!constructed) {
					delete(destination, destination);
				}
			}
			*(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 4;
		} else {
			if ((int)end == *(int*)((nint)self + 8)) {
				EnsureCapacity(self, 1u);
			}
			var destination = *(KeyProtectorType.Enum**)((nint)self + 4);
			var constructed = false;
			try {
				if (destination != null) {
					*(int*)destination = *(int*)_Val;
				}
				constructed = true;
			} finally {
				if (!constructed) {
					delete(destination, destination);
				}
			}
			*(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 4;
		}
	}

	internal static unsafe void TidyKeyProtectorTypes(ll* self) {
		if (*(int*)self != 0) {
			OrphanAll((_Container_base0*)self);
			delete(*(void**)self);
		}

		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
	}

	/// <summary>
	/// The word at the start of self is a GCHandle whose target is cast to IConfigure.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe IConfigure GetConfiguration(eo* self) {
		var target = ((GCHandle)new IntPtr(*(int*)self)).Target;
		return (IConfigure)target;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool KeyProtectorTypeIteratorsDiffer(kl* self, kl* _Right) {
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe void DestroyTpmLevels(lj* self) {
		if (*(int*)self != 0) {
			OrphanAll((_Container_base0*)self);
			delete(*(void**)self);
		}
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
	}

	internal static unsafe void FreeHeadNode(lp* self) {
		delete(*(lo._Node**)((nint)self + 4));
	}

	internal static unsafe void DestroyKeyProtectorTypes(ll* self) {
		if (*(int*)self != 0) {
			OrphanAll((_Container_base0*)self);
			delete(*(void**)self);
		}
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		*(int*)((nint)self + 8) = 0;
	}

	internal static unsafe void DeallocateTpmLevels(lm* self, TpmValidationLevel.Enum* _Ptr, uint count) {
		delete(_Ptr);
	}

	internal static unsafe lo._Node** GetLeft(lo._Node* _Pnode) {
		return (lo._Node**)_Pnode;
	}

	internal static unsafe void DeallocateNode(ls* self, lo._Node* _Ptr, uint count) {
		delete(_Ptr);
	}

	/// <summary>
	/// Proposes the current capacity plus half of it, or the requested count when that is larger.
	/// For example, capacity 10 gives 15, and a request of 20 then yields 20. If the increase would
	/// pass 1073741823 elements, the proposal is 0 and the request is returned.
	/// </summary>
	internal static unsafe uint GrowCapacity(ll* self, uint _Count) {
		var capacity = (uint)((*(int*)((nint)self + 8) - *(int*)self) >> 2);
		var half = capacity >> 1;
		uint grown;
		if (1073741823u - half < capacity) {
			grown = 0u;
		} else {
			grown = half + capacity;
		}
		var result = grown;
		if (grown < _Count) {
			result = _Count;
		}
		return result;
	}

	internal static unsafe void DeallocateKeyProtectorTypes(ln* self, KeyProtectorType.Enum* _Ptr, uint count) {
		delete(_Ptr);
	}

	/// <summary>
	/// The head node is at offset 4 of the container, and the root lies in the head's parent slot.
	/// </summary>
	internal static unsafe lo._Node** GetRootReference(lk* self) {
		var head = *(lo._Node**)((nint)self + 4);
		return (lo._Node**)((nint)head + 4);
	}

	/// <summary>
	/// For these nodes the color byte is at offset 16 and the nil byte at 17; left, parent and
	/// right sit at 0, 4 and 8.
	/// </summary>
	internal static unsafe sbyte* GetColor(lo._Node* _Pnode) {
		return (sbyte*)_Pnode + 16;
	}

	internal static unsafe sbyte* GetIsNil(lo._Node* _Pnode) {
		return (sbyte*)_Pnode + 17;
	}

	internal static unsafe lo._Node** GetParent(lo._Node* _Pnode) {
		return (lo._Node**)((nint)_Pnode + 4);
	}

	internal static unsafe lo._Node** GetRight(lo._Node* _Pnode) {
		return (lo._Node**)((nint)_Pnode + 8);
	}

	/// <summary>
	/// Uses the same walk as the other EraseSubtree, deleting nodes without destroying any stored
	/// value first.
	/// </summary>
	internal static unsafe void EraseSubtree(lk* self, lo._Node* _Rootnode) {
		var node = _Rootnode;
		if (*((sbyte*)_Rootnode + 17) == 0) {
			do {
				EraseSubtree(self, *(lo._Node**)((nint)node + 8));
				node = *(lo._Node**)node;
				delete(_Rootnode);
				_Rootnode = node;
			} while (*((sbyte*)node + 17) == 0);
		}
	}

	/// <summary>
	/// Copies the range into uninitialized storage with the allocator at offset 12 and returns the
	/// end of the written range.
	/// </summary>
	internal static unsafe TpmValidationLevel.Enum* CopyTpmLevels(lj* self, lf _First, lf _Last, TpmValidationLevel.Enum* _Ptr) {
		var category = default(_Nonscalar_ptr_iterator_tag);
		return UninitializedCopy(_First, _Last, _Ptr, (lm*)((nint)self + 12), category);
	}

	internal static unsafe KeyProtectorType.Enum* MoveKeyProtectorTypes(ll* self, KeyProtectorType.Enum* _First, KeyProtectorType.Enum* _Last, KeyProtectorType.Enum* _Ptr) {
		var byteCount = (uint)(int)((((nint)_Last - (nint)_First) >> 2) * 4);
		return (KeyProtectorType.Enum*)((nint)memmove(_Ptr, _First, byteCount) + (int)byteCount);
	}

	internal static unsafe void ConstructRecoveryKeyType(lr* _Alval, RecoveryKeyType.Enum* _Pdest, RecoveryKeyType.Enum* _Src) {
		var constructed = false;
		try {
			if (_Pdest != null) {
				*(int*)_Pdest = *(int*)_Src;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(_Pdest, _Pdest);
			}
		}
	}

	internal static unsafe KeyProtectorType.Enum* CopyKeyProtectorTypes(ll* self, kk _First, kk _Last, KeyProtectorType.Enum* _Ptr) {
		var category = default(_Nonscalar_ptr_iterator_tag);
		return UninitializedCopy(_First, _Last, _Ptr, (ln*)((nint)self + 12), category);
	}

	/// <summary>
	/// Returns the new position of the element that was at _First: _First + (_Last - _Mid). With 5
	/// elements and _Mid at index 2 the result is _First+3. If either part is empty nothing moves.
	/// </summary>
	internal static unsafe KeyProtectorType.Enum* RotateKeyProtectorTypes(KeyProtectorType.Enum* _First, KeyProtectorType.Enum* _Mid, KeyProtectorType.Enum* _Last) {
		if (_First != _Mid && _Mid != _Last) {
			RotateRange(_First, _Mid, _Last, null, null);
			_First = (KeyProtectorType.Enum*)((((nint)_Last - (nint)_Mid) >> 2) * 4 + (nint)_First);
		}
		return _First;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool TpmLevelIteratorsDiffer(lf* self, lf* _Right) {
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe void ConstructTpmLevel(lm* _Alval, TpmValidationLevel.Enum* _Pdest, TpmValidationLevel.Enum* _Src) {
		var constructed = false;
		try {
			if (_Pdest != null) {
				*(int*)_Pdest = *(int*)_Src;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(_Pdest, _Pdest);
			}
		}
	}

	/// <summary>
	/// Rotates in place by following cycles of the permutation. The Euclid loop leaves the gcd of
	/// the total length and the shift in cycles; for example, total 6 and shift 2 give 2 cycles of
	/// 3 positions each.
	/// </summary>
	internal static unsafe void RotateRange(KeyProtectorType.Enum* _First, KeyProtectorType.Enum* _Mid, KeyProtectorType.Enum* _Last, int* distanceTag, KeyProtectorType.Enum* valueTag) {
		var shift = (int)(((nint)_Mid - (nint)_First) >> 2);
		var total = (int)(((nint)_Last - (nint)_First) >> 2);
		var cycles = total;
		var divisor = shift;
		if (shift != 0) {
			while (true) {
				var remainder = cycles % divisor;
				cycles = divisor;
				divisor = remainder;
				if (remainder == 0) {
					break;
				}
			}
		}
		// One pass runs per cycle, starting at _First+cycles and moving the start back by one
		// element each time.
		if (cycles < total && 0 < cycles) {
			var start = (KeyProtectorType.Enum*)(cycles * 4 + (nint)_First);
			do {
				var hole = start;
				var candidate = (KeyProtectorType.Enum*)(shift * 4 + (nint)start);
				KeyProtectorType.Enum* next;
				if (candidate == _Last) {
					next = _First;
				} else {
					next = candidate;
				}
				KeyProtectorType.Enum* following;
				do {
					// Swapping pulls the value from shift positions ahead into the hole. The walk
					// ends when the next position returns to start.
					var held = *(int*)hole;
					*(int*)hole = *(int*)next;
					*(int*)next = held;
					hole = next;
					// The step wraps past _Last. With total 6 and shift 2, next at index 5 has 1
					// remaining, so following is index 2-1 = 1.
					var remaining = (int)(((nint)_Last - (nint)next) >> 2);
					if (shift < remaining) {
						following = (KeyProtectorType.Enum*)(shift * 4 + (nint)next);
					} else {
						following = (KeyProtectorType.Enum*)((shift - remaining) * 4 + (nint)_First);
					}
					next = following;
				} while (following != start);
				cycles--;
				start = (KeyProtectorType.Enum*)((nint)start - 4);
			} while (cycles > 0);
		}
	}

	internal static unsafe void WriteProtectorUsage(ej* os, KeyProtectorKind.ProtectorUsage* x) {
		WriteEnum(os, *(int*)x);
	}

	internal static unsafe void ConstructKeyProtectorType(ln* _Alval, KeyProtectorType.Enum* _Pdest, KeyProtectorType.Enum* _Src) {
		var constructed = false;
		try {
			if (_Pdest != null) {
				*(int*)_Pdest = *(int*)_Src;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(_Pdest, _Pdest);
			}
		}
	}

	internal static unsafe void WriteConversionStatus(ej* os, ConversionStatusType.Enum* x) {
		WriteEnum(os, *(int*)x);
	}

	internal static unsafe void WriteEncryptionMethod(ej* os, EncryptionMethodType.Enum* x) {
		WriteEnum(os, *(int*)x);
	}

	internal static unsafe void WriteEncryptionFlags(ej* os, EncryptionFlags.Enum* x) {
		WriteEnum(os, *(int*)x);
	}

	internal static unsafe void WriteProtectionType(ej* os, ProtectionType.Enum* x) {
		WriteEnum(os, *(int*)x);
	}

	/// <summary>
	/// Performs the same steps as PushBackKeyProtectorType.
	/// </summary>
	internal static unsafe void AddKeyProtectorType(ll* self, KeyProtectorType.Enum* _Val) {
		var end = (uint)*(int*)((nint)self + 4);
		var valueInside = (nuint)_Val < end && (uint)*(int*)self <= (nuint)_Val;
		if (valueInside) {
			nint index = ((nint)_Val - *(int*)self) >> 2;
			if ((int)end == *(int*)((nint)self + 8)) {
				EnsureCapacity(self, 1u);
			}
			var source = (KeyProtectorType.Enum*)(index * 4 + *(int*)self);
			var destination = *(KeyProtectorType.Enum**)((nint)self + 4);
			var constructed = false;
			try {
				if (destination != null) {
					*(int*)destination = *(int*)source;
				}
				constructed = true;
			} finally {
				if (!constructed) {
					delete(destination, destination);
				}
			}
			*(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 4;
		} else {
			if ((int)end == *(int*)((nint)self + 8)) {
				EnsureCapacity(self, 1u);
			}
			var value = *(void**)((nint)self + 4);
			var destination = (KeyProtectorType.Enum*)value;
			var constructed = false;
			try {
				if (value != null) {
					*(int*)value = *(int*)_Val;
				}
				constructed = true;
			} finally {
				if (!constructed) {
					delete(destination, value);
				}
			}
			*(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 4;
		}
	}

	/// <summary>
	/// Unlike MoveConstructKeyDataVector, self is already a valid vector here, so its own elements
	/// are released before it takes over _Right's buffer.
	/// </summary>
	internal static unsafe jy* MoveAssignKeyDataVector(jy* self, jy* _Right) {
		if (self != _Right) {
			TidyKeyDataVector(self);
			SwapAll((_Container_base0*)self, (_Container_base0*)_Right);
			*(int*)self = *(int*)_Right;
			*(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
			*(int*)((nint)self + 8) = *(int*)((nint)_Right + 8);
			*(int*)_Right = 0;
			*(int*)((nint)_Right + 4) = 0;
			*(int*)((nint)_Right + 8) = 0;
		}
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsKeyDataVectorEmpty(jy* self) {
		return *(int*)self == *(int*)((nint)self + 4);
	}

	/// <summary>
	/// The element's first word is the INKeyData pointer.
	/// </summary>
	internal static unsafe INKeyData* GetKeyData(jv* self) {
		return *(INKeyData**)self;
	}

	internal static unsafe IWindowsVersion* GetWindowsVersion(ml* self) {
		return *(IWindowsVersion**)self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IteratorsDiffer(md* self, md* _Right) {
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// Zeroes both the object pointer and the counter word, giving an empty pointer pair.
	/// </summary>
	internal static unsafe ee* ConstructEmptyDiskInfoPointer(ee* self) {
		*(int*)self = 0;
		*(int*)((nint)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Appends an eight-byte disk-info pointer pair, with the same handling as PushBackKeyData for
	/// a value taken from the vector itself.
	/// </summary>
	internal static unsafe void PushBackDiskInfo(ex* self, ee* _Val) {
		var end = (uint)*(int*)((nint)self + 4);
		var valueInside = (nuint)_Val < end && (uint)*(int*)self <= (nuint)_Val;
		if (valueInside) {
			var index = (uint)(int)(((nint)_Val - *(int*)self) >> 3);
			if ((int)end == *(int*)((nint)self + 8)) {
				EnsureCapacity(self, 1u);
			}
			ConstructCopy((gc*)((nint)self + 12), *(ee**)((nint)self + 4), (ee*)((int)(index * 8u) + *(int*)self));
			*(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 8;
		} else {
			if ((int)end == *(int*)((nint)self + 8)) {
				EnsureCapacity(self, 1u);
			}
			Construct((gc*)((nint)self + 12), *(ee**)((nint)self + 4), _Val);
			*(int*)((nint)self + 4) = *(int*)((nint)self + 4) + 8;
		}
	}

	internal static unsafe void FreeBuffer(mx* self) {
		delete(*(void**)self);
	}

	internal static unsafe void ReleaseDiskInfoIterator(ee*** self) {
	}

	internal static unsafe void DeallocateListNode(ne* self, my._Node* _Ptr, uint count) {
		delete(_Ptr);
	}

	internal static unsafe KeyProtectorType.Enum* CopyKeyProtectorTypes(ll* self, kl _First, kl _Last, KeyProtectorType.Enum* _Ptr) {
		var category = default(_Nonscalar_ptr_iterator_tag);
		return UninitializedCopy(_First, _Last, _Ptr, (ln*)((nint)self + 12), category);
	}

	internal static unsafe void CopyConstructKeyProtectorType(ln* _Alval, KeyProtectorType.Enum* _Pdest, KeyProtectorType.Enum* _Src) {
		var constructed = false;
		try {
			if (_Pdest != null) {
				*(int*)_Pdest = *(int*)_Src;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(_Pdest, _Pdest);
			}
		}
	}

	internal static unsafe dw* CopyItems(ec* self, cg _First, cg _Last, dw* _Ptr) {
		var category = default(_Nonscalar_ptr_iterator_tag);
		return UninitializedCopy(_First, _Last, _Ptr, (fa*)((nint)self + 12), category);
	}

	internal static unsafe ee* MoveDiskInfos(ex* self, ee* _First, ee* _Last, ee* _Ptr) {
		var category = default(_Nonscalar_ptr_iterator_tag);
		return UninitializedMove(_First, _Last, _Ptr, (gc*)((nint)self + 12), 0, category);
	}

	internal static unsafe void* GetDeleter(nn* self, type_info* type) {
		return null;
	}

	internal static unsafe void* GetUntypedDeleter(nn* self) {
		return null;
	}

	/// <summary>
	/// For more than 40 elements, takes the median of three medians of three. With count 48, step
	/// is 6: the samples are _First, +6 and +12, then _Mid-6, _Mid and _Mid+6, then _Last-12,
	/// _Last-6 and _Last. Smaller ranges use a single median of three.
	/// </summary>
	internal static unsafe void MedianOfNine(ee* _First, ee* _Mid, ee* _Last, l.mc _Pred) {
		var count = (int)(((nint)_Last - (nint)_First) >> 3);
		if (40 < count) {
			var step = (uint)((count + 1) / 8);
			var doubleStep = (int)step * 16;
			var firstMedian = (ee*)((nint)_First + (int)(step * 8u));
			MedianOfThree(_First, firstMedian, (ee*)(doubleStep + (nint)_First), _Pred);
			MedianOfThree((ee*)((nint)_Mid - (int)(step * 8u)), _Mid, (ee*)((int)(step * 8u) + (nint)_Mid), _Pred);
			var lastMedian = (ee*)((nint)_Last - (int)(step * 8u));
			MedianOfThree((ee*)((nint)_Last - doubleStep), lastMedian, _Last, _Pred);
			MedianOfThree(firstMedian, _Mid, lastMedian, _Pred);
		} else {
			MedianOfThree(_First, _Mid, _Last, _Pred);
		}
	}

	/// <summary>
	/// Swaps both the object pointers and the counter words, so no reference count changes.
	/// </summary>
	internal static unsafe void SwapDiskInfo(ee* _Left, ee* _Right) {
		var pointer = *(PolicyDiskInfo**)_Left;
		*(PolicyDiskInfo**)_Left = *(PolicyDiskInfo**)_Right;
		*(PolicyDiskInfo**)_Right = pointer;
		var counter = *(sp_counted_base**)((nint)_Right + 4);
		*(sp_counted_base**)((nint)_Right + 4) = *(sp_counted_base**)((nint)_Left + 4);
		*(sp_counted_base**)((nint)_Left + 4) = counter;
	}

	internal static unsafe nm* ConstructPair(nm* self, ee** _Val1, ee** _Val2) {
		*(int*)self = *(int*)_Val1;
		*(int*)((nint)self + 4) = *(int*)_Val2;
		return self;
	}

	/// <summary>
	/// Masking with -8 rounds the byte length down to whole eight-byte elements. Each PopHeap moves
	/// the heap top to the last slot and shrinks the range by one element, until one element is
	/// left; 3 elements take 2 calls.
	/// </summary>
	internal static unsafe void SortHeap(ee* _First, ee* _Last, l.mc _Pred) {
		var byteCount = (int)((nint)_Last - (nint)_First);
		if (8 < (byteCount & -8)) {
			var remaining = byteCount;
			do {
				var predicate = _Pred;
				PopHeap(_First, _Last, predicate, 0);
				_Last = (ee*)((nint)_Last - 8);
				remaining -= 8;
			} while (8 < (remaining & -8));
		}
	}

	/// <summary>
	/// Copies the secret into an unmanaged Unicode buffer and builds a string up to the first null
	/// character. The buffer is zeroed and freed in the finally block. If the conversion throws,
	/// zero is still IntPtr.Zero, nothing is freed, and the exception propagates.
	/// </summary>
	internal static unsafe string SecureStringToString(SecureString InStr) {
		var zero = IntPtr.Zero;
		string s = "";
		try {
			var intPtr = Marshal.SecureStringToGlobalAllocUnicode(InStr);
			zero = intPtr;
			s = new string((char*)zero.ToPointer());
		} finally {
			if (zero != IntPtr.Zero) {
				Marshal.ZeroFreeGlobalAllocUnicode(zero);
			}
		}
		return s;
	}

	/// <summary>
	/// Resets the installer and installs an external-key protector for data decryption without
	/// overwriting. Only when the status is Ok is the protector's ExternalKeyFileName written into
	/// a subkey under HKEY_LOCAL_MACHINE, which is created if it is missing. Any other status is
	/// returned without touching the registry.
	/// </summary>
	internal static unsafe KeyProtectorInstaller.InstallationStatus InstallHardwareTestProtector(KeyProtectorInstaller* self, out IKeyData installedKeyProtector) {
		ResetInstaller(self);
		var installationStatus = InstallKeyProtector(self, KeyProtectorType.Enum.ExternalKey, KeyProtectorKind.ProtectorUsage.DataDecryption, KeyProtectorInstaller.OverwriteFlag.No, 0u, out installedKeyProtector, false, null);
		if (KeyProtectorInstaller.InstallationStatus.Ok == installationStatus) {
			using (RegistryKey pendingActions = Registry.LocalMachine.CreateSubKey("Software\\Raldafen\\SafeGuard Enterprise\\BitLockerPendingActions")) {
				pendingActions.SetValue("HardwareTestWorkaroundProtectorFileName", installedKeyProtector.ExternalKeyFileName);
			}
		}
		return installationStatus;
	}

	/// <summary>
	/// Clears the static workaroundPending field; IsWorkaroundPending reads that same field.
	/// </summary>
	internal static void ClearWorkaroundPending() {
		workaroundPending = false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsWorkaroundPending() {
		return workaroundPending;
	}
}
