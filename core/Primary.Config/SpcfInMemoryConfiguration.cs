using System.Collections.Generic;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Foundations.Primary.Config
{
	/// <summary>
	/// Configuration entries held in memory, iterated in the order their keys were first set.
	/// </summary>
	public class SpcfInMemoryConfiguration : ISpcfConfiguration
	{
		private readonly Dictionary<string, string> mEntries = new Dictionary<string, string>();
		private readonly List<string> mKeys = new List<string>();

		public bool ContainsKey(string key)
		{
			return mEntries.ContainsKey(key);
		}

		public string GetString(string key)
		{
			string value;
			mEntries.TryGetValue(key, out value);
			return value;
		}

		public ISpcfIterator<string> Keys
		{
			get { return new SpcfIterator<string>(mKeys); }
		}

		public void SetString(string key, string value)
		{
			if (!mEntries.ContainsKey(key))
			{
				mKeys.Add(key);
			}
			mEntries[key] = value;
		}

		public void SetEntry(string key, string value)
		{
			SetString(key, value);
		}
	}

	/// <summary>
	/// A read-only copy of a configuration.
	/// </summary>
	public class SpcfImmutableConfiguration : ISpcfImmutableConfiguration
	{
		/// <summary>A configuration without entries.</summary>
		public static readonly SpcfImmutableConfiguration Empty = new SpcfImmutableConfiguration(new SpcfInMemoryConfiguration());

		private readonly SpcfInMemoryConfiguration mEntries = new SpcfInMemoryConfiguration();

		public SpcfImmutableConfiguration(ISpcfImmutableConfiguration source)
		{
			ISpcfIterator<string> keys = source.Keys;
			while (keys.HasNext())
			{
				string key = keys.Next();
				mEntries.SetString(key, source.GetString(key));
			}
		}

		public bool ContainsKey(string key)
		{
			return mEntries.ContainsKey(key);
		}

		public string GetString(string key)
		{
			return mEntries.GetString(key);
		}

		public ISpcfIterator<string> Keys
		{
			get { return mEntries.Keys; }
		}
	}

	/// <summary>
	/// Several configurations seen as one: they are searched in the order added, and the first
	/// that holds a key answers for it.
	/// </summary>
	public class SpcfAggregateConfiguration : ISpcfImmutableConfiguration
	{
		private readonly List<ISpcfImmutableConfiguration> mConfigurations = new List<ISpcfImmutableConfiguration>();

		public void AddConfiguration(ISpcfImmutableConfiguration configuration)
		{
			mConfigurations.Add(configuration);
		}

		public bool ContainsKey(string key)
		{
			return Find(key) != null;
		}

		public string GetString(string key)
		{
			ISpcfImmutableConfiguration configuration = Find(key);
			return configuration == null ? null : configuration.GetString(key);
		}

		/// <summary>Each key once, in the order of the configurations.</summary>
		public ISpcfIterator<string> Keys
		{
			get
			{
				List<string> result = new List<string>();
				HashSet<string> seen = new HashSet<string>();
				foreach (ISpcfImmutableConfiguration configuration in mConfigurations)
				{
					ISpcfIterator<string> keys = configuration.Keys;
					while (keys.HasNext())
					{
						string key = keys.Next();
						if (seen.Add(key))
						{
							result.Add(key);
						}
					}
				}
				return new SpcfIterator<string>(result);
			}
		}

		/// <summary>A read-only copy of the entries as they answer now.</summary>
		public SpcfImmutableConfiguration ToImmutable()
		{
			return new SpcfImmutableConfiguration(this);
		}

		private ISpcfImmutableConfiguration Find(string key)
		{
			foreach (ISpcfImmutableConfiguration configuration in mConfigurations)
			{
				if (configuration.ContainsKey(key))
				{
					return configuration;
				}
			}
			return null;
		}
	}
}
