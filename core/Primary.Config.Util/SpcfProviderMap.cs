using System.Collections.Generic;

namespace Intuit.Spc.Foundations.Primary.Config.Util
{
	/// <summary>
	/// The configuration providers of each module, by module id; the providers of one id are
	/// kept in the order they were added.
	/// </summary>
	public class SpcfProviderMap
	{
		private readonly Dictionary<string, List<ISpcfConfigurationProvider>> mProviders = new Dictionary<string, List<ISpcfConfigurationProvider>>();

		public void AddProvider(string moduleId, ISpcfConfigurationProvider provider)
		{
			List<ISpcfConfigurationProvider> providers;
			if (!mProviders.TryGetValue(moduleId, out providers))
			{
				providers = new List<ISpcfConfigurationProvider>();
				mProviders.Add(moduleId, providers);
			}
			providers.Add(provider);
		}

		/// <summary>The providers of the module, or null for an unknown id.</summary>
		public IList<ISpcfConfigurationProvider> GetProviders(string moduleId)
		{
			List<ISpcfConfigurationProvider> providers;
			mProviders.TryGetValue(moduleId, out providers);
			return providers;
		}
	}
}
