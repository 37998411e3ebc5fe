using Intuit.Spc.Foundations.Primary.Config.Util;

namespace Intuit.Spc.Foundations.Primary.Config
{
	/// <summary>
	/// Base of the configuration managers: a subclass reads the meta configuration in Init and
	/// gives the providers of its modules and its constants; callers initialize the manager once
	/// and then ask it for the configuration of each module.
	/// </summary>
	public abstract class SpcfConfigurationManager
	{
		private SpcfProviderMap mProviders;
		private ISpcfImmutableConfiguration mConstants;

		/// <summary>
		/// Reads the meta configuration, then its constants and the providers of its modules,
		/// which are kept for GetConfiguration.
		/// </summary>
		/// <param name="metaConfigXml">the meta configuration; null lets the subclass find it</param>
		/// <param name="metaConfigConstants">constants referenced in the meta configuration text, or null</param>
		public void Initialize(string metaConfigXml, ISpcfImmutableConfiguration metaConfigConstants)
		{
			Init(metaConfigXml, metaConfigConstants);
			mConstants = ConfigurationConstants;
			mProviders = Providers;
		}

		/// <summary>
		/// Loads every provider of the module, with the constants of the meta configuration; a key
		/// held by several providers is answered by the first of them.
		/// </summary>
		/// <exception cref="SpcfMetaConfigEntryMissingException">when no module has that id</exception>
		public ISpcfImmutableConfiguration GetConfiguration(string moduleId)
		{
			System.Collections.Generic.IList<ISpcfConfigurationProvider> providers = mProviders.GetProviders(moduleId);
			if (providers == null)
			{
				throw new SpcfMetaConfigEntryMissingException(moduleId, "No module with id '" + moduleId + "' in the meta configuration.");
			}
			SpcfAggregateConfiguration configuration = new SpcfAggregateConfiguration();
			foreach (ISpcfConfigurationProvider provider in providers)
			{
				ISpcfConfiguration loaded = provider.Load(mConstants);
				CheckForLazyLoad(provider, loaded, moduleId);
				configuration.AddConfiguration(loaded);
			}
			return configuration.ToImmutable();
		}

		protected abstract void Init(string metaConfigXml, ISpcfImmutableConfiguration metaConfigConstants);

		/// <summary>The providers of the modules, by module id.</summary>
		protected abstract SpcfProviderMap Providers { get; }

		/// <summary>The constants that module entries may reference.</summary>
		protected abstract ISpcfImmutableConfiguration ConfigurationConstants { get; }

		/// <summary>
		/// Refuses a configuration that the provider did not load on the spot (null from Load).
		/// </summary>
		/// <param name="what">what was being loaded, for the message</param>
		protected void CheckForLazyLoad(ISpcfConfigurationProvider provider, ISpcfConfiguration config, string what)
		{
			if (config == null)
			{
				throw new SpcfConfigInitException("The configuration provider " + provider.GetType().FullName + " did not load " + what + " when asked; lazy loading is not supported here.");
			}
		}
	}
}
