/*
 * Defines the wrapper's exception types, all serializable through the standard SerializationInfo
 * constructor. NestedModuleLoadException also carries a second exception alongside InnerException.
 * It writes that exception in GetObjectData and reads it back in its protected constructor, using
 * the same key on both sides.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

[Serializable]
internal class CbiWrapperException : Exception
{
	protected CbiWrapperException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
	}

	public CbiWrapperException(string message, Exception innerException)
		: base(message, innerException)
	{
	}

	public CbiWrapperException(string message)
		: base(message)
	{
	}
}

[Serializable]
internal class ModuleLoadException : Exception
{
	/// <summary>
	/// Ends with a newline, so further text can follow it directly on the next line.
	/// </summary>
	public const string NestedFailureMessage = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

	protected ModuleLoadException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
	}

	public ModuleLoadException(string message, Exception innerException)
		: base(message, innerException)
	{
	}

	public ModuleLoadException(string message)
		: base(message)
	{
	}
}

[Serializable]
internal class NestedModuleLoadException : ModuleLoadException
{
	/// <summary>
	/// The placeholders are, in order: the runtime type, the message, the primary (inner) exception
	/// text and the nested exception text. A null exception is rendered as an empty string, so it
	/// shows as an empty block between its start and end markers.
	/// </summary>
	private const string ToStringFormat = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

	private Exception nestedException;

	public Exception NestedException
	{
		get
		{
			return nestedException;
		}
		set
		{
			nestedException = value;
		}
	}

	protected NestedModuleLoadException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
		// The key must match the one written in GetObjectData; if the entry is missing, GetValue
		// throws a SerializationException.
		this.NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
	}

	public NestedModuleLoadException(string message, Exception innerException, Exception nestedException)
		: base(message, innerException)
	{
		this.NestedException = nestedException;
	}

	public override string ToString()
	{
		string innerExceptionText = ((base.InnerException != null) ? base.InnerException.ToString() : string.Empty);
		string nestedExceptionText = ((this.NestedException != null) ? this.NestedException.ToString() : string.Empty);
		string message = ((base.Message != null) ? base.Message : string.Empty);
		object[] args = new object[4]
		{
			GetType(),
			message,
			innerExceptionText ?? string.Empty,
			nestedExceptionText ?? string.Empty
		};
		return string.Format(ToStringFormat, args);
	}

	/// <summary>
	/// The base call runs first so the message, inner exception and stack data are stored before
	/// the extra NestedException entry is added.
	/// </summary>
	[SecurityCritical]
	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("NestedException", this.NestedException, typeof(Exception));
	}
}

[Serializable]
internal class CbiUnknownException : Exception
{
	protected CbiUnknownException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
	}

	/// <summary>
	/// Carries no message or inner exception, so Message falls back to the runtime's default text
	/// naming the exception type.
	/// </summary>
	public CbiUnknownException()
	{
	}
}
