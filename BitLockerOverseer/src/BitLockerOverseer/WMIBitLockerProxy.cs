/*
 * Specializes the generic WMI proxy for BitLocker encryptable volumes without adding behaviour:
 * two pass-through constructors and the WMI path of the Win32_EncryptableVolume class.
 */
using System;
using WmiHermes;

namespace BitLockerOverseer
{
	internal sealed class WMIBitLockerProxy: WmiProxy
    {
        public WMIBitLockerProxy( WMIBitLockerProxy gpBLProxy ): base( gpBLProxy )
        {
        }

        public static String WmiPath = "\\root\\cimv2\\Security\\MicrosoftVolumeEncryption:Win32_EncryptableVolume";

		public WMIBitLockerProxy( System.Management.ManagementObject gpEncryptableVolume ) : base( gpEncryptableVolume )
        {
        }
    }
}
