/*
 * Short-based option enums passed to the certificate wrapper; CertPrivKeyFlag values combine
 * bitwise.
 */
using System;
using System.Runtime.CompilerServices;

namespace Raldafen.SafeGuard.SGM_CBIWrapper;

[Flags]
public enum CertPrivKeyFlag : short
{
	Persistent = 4,
	OnToken = 2,
	Exportable = 1,
	None = 0
}

public enum CertVerifyFlag : short
{
	DisableCRLCheck = 8
}

public enum EnumFlag : short
{
	Next = 2,
	First = 1
}
