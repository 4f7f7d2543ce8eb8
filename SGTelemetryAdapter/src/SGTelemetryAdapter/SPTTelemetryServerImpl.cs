using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SGTelemetryAdapter
{
	/// <summary>
	/// The telemetry server's native half: listens on the named pipe "SGTelemetry" and hands each event a client
	/// writes (lines "EVENT\tname", "P\tkey\tvalue" per property, "M\tkey\tnumber" per metric, then "END") to the callback.
	/// </summary>
	internal struct SPTTelemetryServerImpl
	{
		internal const string PipeName = "SGTelemetry";

		// GCHandle of the managed listener
		IntPtr listener;

		internal static unsafe SPTTelemetryServerImpl* Create(TelemetryEventReceivedCallback callback)
		{
			SPTTelemetryServerImpl* server = (SPTTelemetryServerImpl*)Marshal.AllocHGlobal(sizeof(SPTTelemetryServerImpl));
			server->listener = GCHandle.ToIntPtr(GCHandle.Alloc(new Listener(callback)));
			return server;
		}

		internal static unsafe void Delete(SPTTelemetryServerImpl* server)
		{
			server->Stop();
			GCHandle.FromIntPtr(server->listener).Free();
			Marshal.FreeHGlobal((IntPtr)server);
		}

		internal void Start()
		{
			((Listener)GCHandle.FromIntPtr(listener).Target).Start();
		}

		internal void Stop()
		{
			((Listener)GCHandle.FromIntPtr(listener).Target).Stop();
		}

		sealed class Listener
		{
			readonly TelemetryEventReceivedCallback callback;
			readonly object syncRoot = new object();
			Thread thread;
			NamedPipeServerStream waiting;
			bool running;

			internal Listener(TelemetryEventReceivedCallback callback)
			{
				this.callback = callback;
			}

			internal void Start()
			{
				lock (syncRoot)
				{
					if (thread != null)
					{
						return;
					}
					running = true;
					thread = new Thread(Run) { IsBackground = true, Name = PipeName };
					thread.Start();
				}
			}

			internal void Stop()
			{
				Thread stopped;
				lock (syncRoot)
				{
					running = false;
					stopped = thread;
					thread = null;
				}
				if (stopped != null)
				{
					// a connection ends WaitForConnection (under Mono, closing the pipe meanwhile may leave it waiting
					// for good); an event being read is read to its end
					try
					{
						using (NamedPipeClientStream wake = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
						{
							wake.Connect(500);
						}
					}
					catch (Exception)
					{
						// no pipe: the thread has ended or is ending
					}
					stopped.Join();
				}
				lock (syncRoot)
				{
					if (waiting != null)
					{
						waiting.Dispose();
						waiting = null;
					}
				}
			}

			void Run()
			{
				while (true)
				{
					NamedPipeServerStream listening;
					NamedPipeServerStream connected = null;
					lock (syncRoot)
					{
						if (!running)
						{
							return;
						}
						listening = waiting = waiting ?? new NamedPipeServerStream(PipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances);
					}
					try
					{
						listening.WaitForConnection();
						lock (syncRoot)
						{
							if (!running)
							{
								return; // Stop's connection
							}
							connected = listening;
							// the next instance listens before this one closes: a client that connects meanwhile waits for it
							waiting = new NamedPipeServerStream(PipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances);
						}
						ReadEvents(connected);
					}
					catch (Exception)
					{
						if (!running)
						{
							return;
						}
						Thread.Sleep(100); // a broken connection or a failed event: go on with the next client
					}
					finally
					{
						if (connected != null)
						{
							connected.Dispose();
						}
					}
				}
			}

			void ReadEvents(Stream connection)
			{
				StreamReader reader = new StreamReader(connection, Encoding.UTF8);
				TelemetryEventArgs telemetryEvent = null;
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] fields = line.Split('\t');
					double metric;
					if (fields[0] == "EVENT" && fields.Length == 2)
					{
						telemetryEvent = new TelemetryEventArgs(fields[1], new Dictionary<string, string>(), new Dictionary<string, double>());
					}
					else if (telemetryEvent != null && fields[0] == "P" && fields.Length == 3)
					{
						telemetryEvent.Properties[fields[1]] = fields[2];
					}
					else if (telemetryEvent != null && fields[0] == "M" && fields.Length == 3
						&& double.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out metric))
					{
						telemetryEvent.Metrics[fields[1]] = metric;
					}
					else if (telemetryEvent != null && fields[0] == "END")
					{
						callback(telemetryEvent);
						telemetryEvent = null;
					}
				}
			}
		}
	}
}
