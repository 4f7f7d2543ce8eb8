using System;

namespace SGTelemetryAdapter
{
    public sealed class InstallationInformation
    {
        InstallationInformation()
        {
        }
    }

    class InstallationInformationException : Exception
    {
        public InstallationInformationException(string message)
            : base(message, null)
        {
        }
    }
}
