/*
 * Stands in for telemetry by writing the four counters to the console. It writes only when
 * constructed with silent set to false, so by default nothing is written.
 */
using SafeGuard.OutlookPlugin.Telemetry;
using System;

namespace SafeGuard.OutlookPlugin.Development
{
    class DummyTelemetry : ITelemetry
    {
        private const bool SilentDefault = true;
        private readonly bool silent;

        public DummyTelemetry(bool silent = SilentDefault)
        {
            this.silent = silent;
        }

        public void Send(uint encryptedFiles, uint encryptedHTML5Files, uint decryptedFiles, uint keyMissingFiles)
        {
            // When all four counters are zero nothing is reported, apart from a note when not
            // silent.
            if (encryptedFiles == 0 && decryptedFiles == 0 && encryptedHTML5Files==0 && keyMissingFiles==0)
            {
                if (!silent)
                {
                    Console.WriteLine("No telemetry as no counters have been set");
                }
                return;
            }

            // The message is built even when silent, but it is written only when silent is false.
            string message = $"Telemetry: Encrypted: {encryptedFiles}, HTML5: {encryptedHTML5Files}, Decrypted: {decryptedFiles}, Key missing: {keyMissingFiles}";
            if (!silent) 
            {
                Console.WriteLine(message);
            }
        }
    }
}
