using System;

namespace Intuit.Spc.Foundations.Portability
{
	/// <summary>
	/// Thrown when a required argument is null.
	/// </summary>
	public class SpcfArgumentNullException : ArgumentNullException
	{
		public SpcfArgumentNullException(string paramName) : base(paramName)
		{
		}
	}

	/// <summary>
	/// Thrown when an object is used in a state that does not allow the call.
	/// </summary>
	public class SpcfIllegalStateException : InvalidOperationException
	{
		public SpcfIllegalStateException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Thrown when an operation is not supported.
	/// </summary>
	public class SpcfUnsupportedOperationException : NotSupportedException
	{
		public SpcfUnsupportedOperationException(string message) : base(message)
		{
		}
	}
}
