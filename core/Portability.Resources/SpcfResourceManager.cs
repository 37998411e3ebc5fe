using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.PortabilitySpecific.Reflect;

namespace Intuit.Spc.Foundations.Portability.Resources
{
	/// <summary>
	/// The strings of a resource embedded in an assembly, for the current UI culture with the
	/// neutral resource as fallback.
	/// </summary>
	public class SpcfResourceManager
	{
		private readonly ResourceSet mResources;

		private SpcfResourceManager(ResourceSet resources)
		{
			mResources = resources;
		}

		/// <param name="resourceName">the base name of the resource, e.g. "MyApp.Strings"</param>
		/// <param name="resourceAssembly">the name of the assembly that embeds it</param>
		/// <exception cref="SpcfMissingResourceException">when the resource is not there</exception>
		public static SpcfResourceManager CreateInstance(string resourceName, string resourceAssembly)
		{
			ResourceManager manager = new ResourceManager(resourceName, SpcfClassImpl.GetAssembly(resourceAssembly));
			try
			{
				return new SpcfResourceManager(manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true));
			}
			catch (MissingManifestResourceException e)
			{
				throw new SpcfMissingResourceException("Resource '" + resourceName + "' not found in assembly '" + resourceAssembly + "': " + e.Message, e);
			}
		}

		/// <summary>The names of the string entries of the resource.</summary>
		public SpcfIterator<string> Keys
		{
			get
			{
				List<string> keys = new List<string>();
				foreach (DictionaryEntry entry in mResources)
				{
					if (entry.Value is string)
					{
						keys.Add((string) entry.Key);
					}
				}
				return new SpcfIterator<string>(keys);
			}
		}

		public string GetString(string key)
		{
			return mResources.GetString(key);
		}
	}

	/// <summary>
	/// Thrown when a resource can not be found.
	/// </summary>
	public class SpcfMissingResourceException : Exception
	{
		public SpcfMissingResourceException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
