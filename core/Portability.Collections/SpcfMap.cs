namespace Intuit.Spc.Foundations.Portability.Collections
{
	/// <summary>
	/// A map of keys to values.
	/// </summary>
	public interface SpcfMap<K, V>
	{
		/// <summary>Adds an entry; a key that is already there is refused.</summary>
		void Add(K key, V value);

		/// <summary>The value of key, or the default of V (null) when key is absent.</summary>
		V GetItem(K key);

		bool ContainsKey(K key);
	}

	/// <summary>
	/// A map whose entries can be counted and iterated.
	/// </summary>
	public interface SpcfMapIterable<K, V>
	{
		int Size { get; }

		ISpcfIterator<SpcfPair<K, V>> Iterator { get; }
	}
}
