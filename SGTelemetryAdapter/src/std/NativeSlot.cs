/*
 * Declares a native-layout struct whose AssignValue helper takes two pointers and has an empty
 * body.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	[NativeCppClass]
	internal struct NativeSlot
	{
		[SpecialName]
		public unsafe static void AssignValue(NativeSlot* obj, NativeSlot* source)
		{
		}
	}
}
