/*
 * Carries the source path, target path and password from the UI thread to the encryption
 * background worker as one argument object.
 */
namespace Html5Encrypt
{
	using System.Security;

	public class EncryptionArguments
	{
		private string plainFilePath;

		private string encryptedFilePath;

		/// <summary>
		/// The worker owns this copy of the password and disposes it after use.
		/// </summary>
		private SecureString password;

		public string PlainFilePath
		{
			get
			{
				return this.plainFilePath;
			}
			set
			{
				this.plainFilePath = value;
			}
		}

		public string EncryptedFilePath
		{
			get
			{
				return this.encryptedFilePath;
			}
			set
			{
				this.encryptedFilePath = value;
			}
		}

		public SecureString Password
		{
			get
			{
				return this.password;
			}
			set
			{
				this.password = value;
			}
		}
	}
}
