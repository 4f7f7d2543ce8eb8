namespace Html5Encrypt
{
	using Microsoft.Win32;

	public partial class EncryptionFinishedForm
	{
		// True when the user chose not to see this notice again
		internal static bool IsHidden()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
			{
				return key != null && ValueHide.Equals(key.GetValue(RegistryKey));
			}
		}

		private void SetRegistryKey(bool hide)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
			{
				key.SetValue(RegistryKey, hide ? ValueHide : ValueShow);
			}
		}
	}
}
