using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Foundations.Primary.Config
{
	/// <summary>
	/// A read-only set of configuration entries, each a string key with a string value.
	/// </summary>
	public interface ISpcfImmutableConfiguration
	{
		bool ContainsKey(string key);

		/// <summary>The value of key, or null when key is absent.</summary>
		string GetString(string key);

		/// <summary>The keys of the entries.</summary>
		ISpcfIterator<string> Keys { get; }
	}

	/// <summary>
	/// A set of configuration entries that can be changed.
	/// </summary>
	public interface ISpcfConfiguration : ISpcfImmutableConfiguration
	{
		/// <summary>Sets the value of key, replacing any value it had.</summary>
		void SetString(string key, string value);

		/// <summary>Sets the value of key, replacing any value it had.</summary>
		void SetEntry(string key, string value);
	}

	/// <summary>
	/// Loads and stores the configuration of a module.
	/// </summary>
	public interface ISpcfConfigurationProvider
	{
		/// <summary>Takes the provider's properties from the meta configuration.</summary>
		void Init(SpcfMap<string, object> properties);

		/// <summary>
		/// Loads the configuration, expanding the given constants; null means the provider will
		/// load it later.
		/// </summary>
		ISpcfConfiguration Load(ISpcfImmutableConfiguration configConstants);

		void Store(ISpcfConfiguration config);

		bool Readonly { get; }

		bool ReturnCopyRequired { get; }
	}
}
