/*
 * Uses the assigned CreateLog delegate, otherwise creates a default LANVANIALog.
 */
namespace SafeGuard.OutlookPlugin.Logging
{
	class LogFactory
	{
		public static CreateLogDelegate CreateLog
		{
			private get;
			set;
		}

		public static ILog GetLog()
		{
			if (CreateLog == null)
			{
				return new LANVANIALog();
			}

			return CreateLog();
		}
	}
}
