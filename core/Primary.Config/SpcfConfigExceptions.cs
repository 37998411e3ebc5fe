using System;

namespace Intuit.Spc.Foundations.Primary.Config
{
	/// <summary>
	/// Base of the exceptions of the configuration system.
	/// </summary>
	public class SpcfConfigModuleException : Exception
	{
		public SpcfConfigModuleException(string message) : base(message)
		{
		}

		public SpcfConfigModuleException(string message, Exception cause) : base(message, cause)
		{
		}
	}

	/// <summary>
	/// The configuration system could not be initialized.
	/// </summary>
	public class SpcfConfigInitException : SpcfConfigModuleException
	{
		public SpcfConfigInitException(string message) : base(message)
		{
		}

		public SpcfConfigInitException(string message, Exception cause) : base(message, cause)
		{
		}
	}

	/// <summary>
	/// An entry of the meta configuration is not valid.
	/// </summary>
	public class SpcfMetaConfigEntryInvalidException : SpcfConfigModuleException
	{
		public SpcfMetaConfigEntryInvalidException(string message) : base(message)
		{
		}

		public SpcfMetaConfigEntryInvalidException(string message, Exception cause) : base(message, cause)
		{
		}
	}

	/// <summary>
	/// A required entry of the meta configuration is missing.
	/// </summary>
	public class SpcfMetaConfigEntryMissingException : SpcfConfigModuleException
	{
		/// <param name="entryName">the name of the missing entry</param>
		/// <param name="message">the message, which names what is missing</param>
		public SpcfMetaConfigEntryMissingException(string entryName, string message) : base(message)
		{
		}
	}

	/// <summary>
	/// No meta configuration could be found.
	/// </summary>
	public class SpcfCannotLoadMetaConfigException : SpcfConfigModuleException
	{
		public SpcfCannotLoadMetaConfigException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A configuration entry is not valid.
	/// </summary>
	public class SpcfConfigInvalidException : SpcfConfigModuleException
	{
		public SpcfConfigInvalidException(string message) : base(message)
		{
		}

		public SpcfConfigInvalidException(string message, Exception cause) : base(message, cause)
		{
		}

		/// <param name="key">the key of the invalid entry</param>
		/// <param name="value">the value of the invalid entry</param>
		/// <param name="message">the message</param>
		public SpcfConfigInvalidException(string key, string value, string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Base of the failures of a configuration provider.
	/// </summary>
	public class SpcfConfigProviderException : SpcfConfigModuleException
	{
		public SpcfConfigProviderException(string message) : base(message)
		{
		}

		public SpcfConfigProviderException(string message, Exception cause) : base(message, cause)
		{
		}
	}

	/// <summary>
	/// A provider could not be initialized.
	/// </summary>
	public class SpcfProviderInitException : SpcfConfigProviderException
	{
		public SpcfProviderInitException(string message) : base(message)
		{
		}

		public SpcfProviderInitException(string message, Exception cause) : base(message, cause)
		{
		}
	}

	/// <summary>
	/// A provider could not load its configuration.
	/// </summary>
	public class SpcfProviderLoadException : SpcfConfigProviderException
	{
		public SpcfProviderLoadException(string message) : base(message)
		{
		}

		public SpcfProviderLoadException(string message, Exception cause) : base(message, cause)
		{
		}
	}

	/// <summary>
	/// A provider could not store a configuration.
	/// </summary>
	public class SpcfProviderUpdateException : SpcfConfigProviderException
	{
		public SpcfProviderUpdateException(string message, Exception cause) : base(message, cause)
		{
		}
	}

	/// <summary>
	/// A provider does not store configurations.
	/// </summary>
	public class SpcfProviderUpdateUnsupportedException : SpcfConfigProviderException
	{
		public SpcfProviderUpdateUnsupportedException(string message) : base(message)
		{
		}
	}
}
