/*
 * Declares a 28-byte native string layout with helpers that reset its header fields and then
 * either copy another string in through NativeModule.Assign or free its buffer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	[UnsafeValueType]
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	internal struct NativeString
	{
		[SpecialName]
		public unsafe static void CopyConstruct(NativeString* obj, NativeString* ptr)
		{
            *(int*)((long)obj + 20L) = 7;
            *(int*)((long)obj + 16L) = 0;
            *(short*)obj = 0;
            NativeModule.Assign(obj, ptr, 0U, uint.MaxValue);
		}

		[SpecialName]
		public unsafe static void Release(NativeString* obj)
		{
			// The pointer at the start is freed only when the int at offset 20 is 8 or more; in
			// every case the fields are then reset to the same values CopyConstruct writes.
			if (8 <= *(int*)((long)obj + 20L))
			{
                NativeModule.@delete(*(IntPtr*)obj);
			}
            *(int*)((long)obj + 20L) = 7;
            *(int*)((long)obj + 16L) = 0;
            *(short*)obj = 0;
		}
	}
}
