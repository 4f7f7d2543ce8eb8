/*
 * Contract that sends the four usage counters, as UInt32 values, in one call.
 */
using System;

namespace SafeGuard.OutlookPlugin.Telemetry
{
    delegate ITelemetry CreateTelemetryDelegate();

    interface ITelemetry
    {
        void Send(UInt32 encryptedFiles, UInt32 encryptedHTML5Files, UInt32 decryptedFiles, UInt32 keyMissingFiles);
    }
}
