namespace SGTelemetryAdapter
{
	public partial class TelemetryServerWrapper
	{
		// Starts the server on the telemetry pipe: each event a client sends is raised as TelemetryReceived.
		public unsafe void Start()
		{
			if (server == null)
			{
				server = SPTTelemetryServerImpl.Create(new TelemetryEventReceivedCallback(ReceiveEvent));
			}
			server->Start();
		}

		public unsafe void Stop()
		{
			if (server != null)
			{
				server->Stop();
			}
		}

		unsafe void UnInitialize()
		{
			if (server != null)
			{
				SPTTelemetryServerImpl.Delete(server);
				server = null;
			}
		}
	}
}
