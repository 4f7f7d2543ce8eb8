/*
 * Keeps a process-wide stack of handlers run when the application domain unloads or the process
 * exits. The static constructor creates the single instance, whose constructor subscribes
 * OnShutdown to both events. PushHandler adds handlers under a shared lock and prepares each
 * delegate for constrained execution; OnShutdown takes the same lock and calls them.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

internal class ShutdownHandlerStack : Stack
{
	private static object lockObject;

	internal static ShutdownHandlerStack Instance;

	[SecurityCritical]
	static ShutdownHandlerStack()
	{
		lockObject = new object();
		Instance = new ShutdownHandlerStack();
	}

	[SecuritySafeCritical]
	private ShutdownHandlerStack()
	{
		EventHandler handler = new EventHandler(OnShutdown);
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}

	[SecuritySafeCritical]
	internal void PushHandler(EventHandler prehandler)
	{
		bool lockTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			Monitor.Enter(lockObject, ref lockTaken);
			RuntimeHelpers.PrepareDelegate(prehandler);
			Push(prehandler);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(lockObject);
			}
		}
	}

	[PrePrepareMethod]
	[SecurityCritical]
	private void OnShutdown(object sender, EventArgs e)
	{
		bool lockTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			Monitor.Enter(lockObject, ref lockTaken);
			// Stack enumeration runs from the last pushed handler to the first, so handlers run
			// newest first.
			IEnumerator enumerator = GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					((EventHandler)enumerator.Current)(sender, e);
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(lockObject);
			}
		}
	}
}
