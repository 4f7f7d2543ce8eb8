// Stand-in for Microsoft.ApplicationInsights.Channel.PersistenceChannel of the old Application Insights persistence
// channel package, which no registry serves here. It hands each item on to the package's own InMemoryChannel, which
// sends it to the endpoint named by env SGTELEMETRY_ENDPOINT (default http://127.0.0.1:8791/v2/track, the collector
// stand-in in stubs/TelemetryCollector). The in-memory channel keeps nothing on disk, so the storage folder's name, the
// senders' count and MaxTransmissionStorageCapacity have no use here.
using System;

namespace Microsoft.ApplicationInsights.Channel
{
    public sealed class PersistenceChannel : ITelemetryChannel
    {
        private readonly InMemoryChannel channel = new InMemoryChannel();

        public PersistenceChannel(string storageFolderName, int sendersCount)
        {
            channel.EndpointAddress = Environment.GetEnvironmentVariable("SGTELEMETRY_ENDPOINT") ?? "http://127.0.0.1:8791/v2/track";
        }

        public ulong MaxTransmissionStorageCapacity { get; set; }

        public int MaxTelemetryBufferCapacity
        {
            get { return channel.MaxTelemetryBufferCapacity; }
            set { channel.MaxTelemetryBufferCapacity = value; }
        }

        public bool? DeveloperMode
        {
            get { return channel.DeveloperMode; }
            set { channel.DeveloperMode = value; }
        }

        public string EndpointAddress
        {
            get { return channel.EndpointAddress; }
            set { channel.EndpointAddress = value; }
        }

        public void Send(ITelemetry item)
        {
            channel.Send(item);
        }

        public void Flush()
        {
            channel.Flush();
        }

        public void Dispose()
        {
            channel.Dispose();
        }
    }
}
