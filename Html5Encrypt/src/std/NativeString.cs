/*
 * A 28-byte native structure reached only through pointers. CopyInit writes three header fields,
 * then calls Module1.Assign with target and source. Release frees the pointer stored at offset 0
 * only when the int at offset 20 is 8 or more, then writes back the same header values CopyInit
 * starts from.
 */
namespace std
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential, Size = 28)]
	[NativeCppClass]
	internal struct NativeString
	{
		[SpecialName]
		public static unsafe void CopyInit(NativeString* target, NativeString* source)
		{
			*(int*)((byte*)target + 20) = 7;
			*(int*)((byte*)target + 16) = 0;
			*(short*)target = 0;
			Module1.Assign(target, source, 0u, uint.MaxValue);
		}

		[SpecialName]
		public static unsafe void Release(NativeString* value)
		{
			if (8u <= (uint)*(int*)((byte*)value + 20))
			{
				Module1.delete(*(int*)value);
			}
			*(int*)((byte*)value + 20) = 7;
			*(int*)((byte*)value + 16) = 0;
			*(short*)value = 0;
		}
	}

	[NativeCppClass]
	internal struct NativeCopyHelper
	{
		[SpecialName]
		public static unsafe void CopyAssign(NativeCopyHelper* target, NativeCopyHelper* source)
		{
		}
	}

	[NativeCppClass]
	internal struct NativeMoveHelper
	{
		[SpecialName]
		public static unsafe void MoveAssign(NativeMoveHelper* target, NativeMoveHelper* source)
		{
		}
	}
}
