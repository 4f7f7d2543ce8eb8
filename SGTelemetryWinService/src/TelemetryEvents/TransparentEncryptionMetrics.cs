/*
 * Turns the encryption counters returned by FEHandlerAdapter.GetTelemetryData into named metrics.
 * Each list position is paired with the name at the same index, so the first value becomes
 * "Encrypted Local Drive" and the seventh "Key Missing".
 */
using System.Collections.Generic;

using SGTelemetryAdapter;

namespace SGTelemetryWinService.TelemetryEvents
{
    internal static class TransparentEncryptionMetrics
    {
        public const string TransparentEncryptionEventName = "Transparent Encryption/Decryption";

        private static readonly string[] TelemetryMetricNames =
        {
            "Encrypted Local Drive",
            "Decrypted Local Drive",
            "Encrypted Removable",
            "Decrypted Removable",
            "Encrypted Network Share",
            "Decrypted Network Share",
            "Key Missing"
        };

        /// <summary>
        /// resetMetrics is passed through to the adapter and defaults to true, as the timer path
        /// uses it. Zero counters survive here but are dropped later by AddEvent.
        /// </summary>
        public static Dictionary<string, double> GetTelemetryMetrics(bool resetMetrics = true)
        {
            Dictionary<string, double> telemetryMetrics = new Dictionary<string, double>();
            telemetryMetrics.Clear();

            IList<double> feTransparentEncryptionStats = FEHandlerAdapter.GetTelemetryData(resetMetrics);
            for (int i = 0; i < feTransparentEncryptionStats.Count; i++)
            {
                telemetryMetrics[TelemetryMetricNames[i]] = feTransparentEncryptionStats[i];
            }

            return telemetryMetrics;
        }
    }
}
