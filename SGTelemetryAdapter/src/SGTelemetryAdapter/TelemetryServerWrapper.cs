/*
 * Bridges telemetry between native code and managed callers. It defines exception types, an
 * event-args carrier holding an event name with string properties and numeric metrics, and a
 * static policy wrapper that starts and stops a native local cache. It also defines a disposable
 * wrapper around a pointer to a native server object. Incoming telemetry reaches ReceiveEvent,
 * whose signature matches TelemetryEventReceivedCallback, and is forwarded to TelemetryReceived
 * subscribers with the wrapper as sender. Dispose, the finalizer and FinalizeNative each release
 * native state through UnInitialize.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using std;
namespace SGTelemetryAdapter
{
	public class PolicyLoadException : Exception
	{
		public PolicyLoadException(string message)
			: base(message, null)
		{
		}
	}

    public sealed partial class FEHandlerAdapter
    {
        FEHandlerAdapter()
		{
		}
	}

	public class SPTException : Exception
	{
		public SPTException(string message)
			: base(message, null)
		{
		}
	}

	public class TelemetryEventArgs : EventArgs
	{
		string eventName;

		Dictionary<string, string> properties;

		Dictionary<string, double> metrics;

        /// <summary>
        /// The dictionaries are stored as passed, not copied, so later changes by the caller or by
        /// any handler are seen by every holder of these args.
        /// </summary>
        public TelemetryEventArgs(string eventName, Dictionary<string, string> properties, Dictionary<string, double> metrics)
		{
			EventName = eventName;
			Properties = properties;
			Metrics = metrics;
		}

		public string EventName
		{
			get
			{
				return eventName;
			}
            set
			{
				eventName = value;
			}
		}

		public Dictionary<string, string> Properties
		{
			get
			{
				return properties;
			}
            set
			{
				properties = value;
			}
		}

		public Dictionary<string, double> Metrics
		{
			get
			{
				return metrics;
			}
            set
			{
				metrics = value;
			}
		}
	}

	/// <summary>
	/// Wrapper class for telemetry policy
	/// </summary>
	public sealed partial class TelemetryPolicy
	{
		/// <summary>
		/// Both cache methods forward directly to the native module; nothing here tracks whether
		/// the cache is already initialized, so repeated calls reach the native side unchanged.
		/// </summary>
		public static void InitializeLocalCache()
		{
			NativeModule.InitializeTelemetryLocalCache();
		}

		public static void UninitializeLocalCache()
		{
			NativeModule.UninitializeTelemetryLocalCache();
		}

		TelemetryPolicy()
		{
		}
    }

	public partial class TelemetryServerWrapper : IDisposable
	{
		EventHandler<TelemetryEventArgs> telemetryReceived;

		// The pointer to the native SPTTelemetryServerImpl instance
        unsafe SPTTelemetryServerImpl* server;

		/// <summary>
		/// The native pointer starts out null; this constructor does not create the native server.
		/// </summary>
		public unsafe TelemetryServerWrapper()
		{
			server = null;
		}

		void FinalizeNative()
		{
			UnInitialize();
		}

		public event EventHandler<TelemetryEventArgs> TelemetryReceived
		{
			// Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
			// subscriber while Combine or Remove builds the new delegate.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				telemetryReceived = (EventHandler<TelemetryEventArgs>)Delegate.Combine(telemetryReceived, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
            remove
			{
				telemetryReceived = (EventHandler<TelemetryEventArgs>)Delegate.Remove(telemetryReceived, value);
			}
		}

		[SpecialName]
		protected void raise_TelemetryReceived(object sender, TelemetryEventArgs e)
		{
			// Reading the field into a local first means that a handler removed on another thread
			// after the null check cannot turn the call into a null invocation.
			EventHandler<TelemetryEventArgs> handler = telemetryReceived;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Unlike raise_TelemetryReceived, this always passes the wrapper itself as sender.
		/// </summary>
		void ReceiveEvent(TelemetryEventArgs telemetryEventArgs)
		{
			EventHandler<TelemetryEventArgs> handler = telemetryReceived;
			if (handler != null)
			{
				handler(this, telemetryEventArgs);
			}
		}

		~TelemetryServerWrapper()
		{
			UnInitialize();
		}

		public void Dispose()
		{
			Dispose(true);
			// After an explicit Dispose, the finalizer is skipped, so the finalizer thread does
			// not call UnInitialize a second time.
			GC.SuppressFinalize(this);
		}

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				UnInitialize();
			}
			else
			{
                UnInitialize();
			}
		}
	}

	internal delegate void TelemetryEventReceivedCallback(TelemetryEventArgs telemetryEventArgs);
}
