/*
 * Declares a native-layout struct whose AssignRef helper takes two pointers and has an empty body.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[MiscellaneousBits(64)]
	[NativeCppClass]
	[DebugInfoInPDB]
	internal struct NativeRef
	{
		[SpecialName]
		public unsafe static void AssignRef(NativeRef* obj, NativeRef* wrapper)
		{
		}
	}
}
