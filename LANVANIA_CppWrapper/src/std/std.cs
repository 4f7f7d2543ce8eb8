/*
 * Byte-offset helpers for a native struct of 28 bytes. Both methods write the same starting state:
 * the int at offset 20 set to 7, the int at offset 16 set to 0, and the first two bytes zeroed.
 * The other two structs have empty copy and move helpers.
 */
namespace std
{
    using d;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Microsoft.VisualC.MiscellaneousBits(0x40), StructLayout(LayoutKind.Sequential, Size=28), NativeCppClass, Microsoft.VisualC.DebugInfoInPDB, UnsafeValueType]
    internal struct NativeString
    {
        public static unsafe void CopyFrom(NativeString* target, NativeString* source)
        {
            *((int*)((byte*)target + 20)) = 7;
            *((int*)((byte*)target + 0x10)) = 0;
            *((short*)target) = 0;
            // Assign copies from the source only after the target has been reset, so the target's
            // old contents are never read.
            NativeModule.Assign(target, source, 0u, uint.MaxValue);
        }

        public static unsafe void ClearAndReset(NativeString* target)
        {
            // The unsigned comparison decides whether to free. A value of 7 skips Delete, while 8
            // or more passes the int at offset 0 to NativeModule.Delete before the reset.
            if (8u <= (uint)*((int*)((byte*)target + 20)))
            {
                NativeModule.Delete(*((int*)target));
            }
            *((int*)((byte*)target + 20)) = 7;
            *((int*)((byte*)target + 0x10)) = 0;
            *((short*)target) = 0;
        }
    }

    [NativeCppClass, Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(0x40)]
    internal struct NativeCopyHelper
    {
        public static unsafe void CopyFrom(NativeCopyHelper* target, NativeCopyHelper* source)
        {
        }
    }

    [NativeCppClass, Microsoft.VisualC.MiscellaneousBits(0x40), Microsoft.VisualC.DebugInfoInPDB]
    internal struct NativeMoveHelper
    {
        public static unsafe void MoveFrom(NativeMoveHelper* target, NativeMoveHelper* source)
        {
        }
    }
}
