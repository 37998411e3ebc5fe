/*
 * Wraps a Dictionary behind the SpcfMap and SpcfMapIterable interfaces, so a caller can both look
 * up entries by key and walk them as SpcfPair objects.
 */
using System.Collections.Generic;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Foundations.PortabilitySpecific.Collections
{
	/// <summary>
	/// A hash map; Add throws System.ArgumentException for a key already there.
	/// </summary>
	public class SpcfHashMapImpl<K, V> : SpcfMap<K, V>, SpcfMapIterable<K, V>
	{
		private readonly Dictionary<K, V> mEntries;

		public SpcfHashMapImpl(int capacity)
		{
			mEntries = new Dictionary<K, V>(capacity);
		}

		public void Add(K key, V value)
		{
			mEntries.Add(key, value);
		}

		/// <summary>
		/// For an absent key, TryGetValue leaves value at the default of V, which is null for a
		/// reference type.
		/// </summary>
		public V GetItem(K key)
		{
			V value;
			mEntries.TryGetValue(key, out value);
			return value;
		}

		public bool ContainsKey(K key)
		{
			return mEntries.ContainsKey(key);
		}

		public int Size
		{
			get { return mEntries.Count; }
		}

		public ISpcfIterator<SpcfPair<K, V>> Iterator
		{
			get
			{
				// Builds the pairs now, so an Add made after this call does not reach the
				// iterator. The order is the Dictionary's enumeration order.
				List<SpcfPair<K, V>> pairs = new List<SpcfPair<K, V>>(mEntries.Count);
				foreach (KeyValuePair<K, V> entry in mEntries)
				{
					pairs.Add(new SpcfPair<K, V>(entry.Key, entry.Value));
				}
				return new SpcfIterator<SpcfPair<K, V>>(pairs);
			}
		}
	}
}
