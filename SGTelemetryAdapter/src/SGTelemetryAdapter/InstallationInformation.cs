/*
 * Declares a partial class whose shown constructor is private, and an exception type that carries
 * only a message.
 */
using System;

namespace SGTelemetryAdapter
{
    public sealed partial class InstallationInformation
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
