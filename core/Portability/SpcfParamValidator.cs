namespace Intuit.Spc.Foundations.Portability
{
	/// <summary>
	/// Checks the arguments handed to a method.
	/// </summary>
	public class SpcfParamValidator
	{
		/// <exception cref="SpcfArgumentNullException">when value is null</exception>
		public static void CheckIsNotNull(object value, string paramName)
		{
			if (value == null)
			{
				throw new SpcfArgumentNullException(paramName);
			}
		}

		/// <exception cref="SpcfArgumentNullException">when value is null</exception>
		/// <exception cref="System.ArgumentException">when value is empty</exception>
		public static void CheckIsNotNullOrEmptyString(string value, string paramName)
		{
			CheckIsNotNull(value, paramName);
			if (value.Length == 0)
			{
				throw new System.ArgumentException("The argument must not be an empty string.", paramName);
			}
		}
	}
}
