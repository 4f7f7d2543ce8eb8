[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Html5Encrypt
{
	using System;
	using System.Security;
	using Evtenia.SafeGuard.LANVANIA_CppWrapper;

	// The native half of this part: the host opens the screens with a NativeHtml5Adapter, Module1 holds the native functions they call.
	public struct NativeHtml5Adapter
	{
		// The host's UI language (a Windows LCID, e.g. 1033)
		public int Language;
	}

	internal static class Module1
	{
		internal static unsafe int GetLanguage(NativeHtml5Adapter* adapter)
		{
			return adapter->Language;
		}

		// Encrypts the file into the self-decrypting .html; false when that fails
		internal static unsafe bool EncryptFile(NativeHtml5Adapter* adapter, char* plainFilePath, char* plainFileName, char* encryptedFilePath, char* password)
		{
			int length = 0;
			while (password[length] != '\0')
			{
				length++;
			}
			try
			{
				using (SecureString securePassword = new SecureString(password, length))
				{
					LANVANIACppWrapper.GetInstance().HTML5Encrypt(new string(plainFilePath), new string(encryptedFilePath), securePassword);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
