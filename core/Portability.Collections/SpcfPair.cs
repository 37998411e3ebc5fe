/*
 * Holds one key and its value, both fixed at construction; the Iterator of SpcfHashMapImpl yields
 * one such pair for each map entry.
 */
namespace Intuit.Spc.Foundations.Portability.Collections
{
	/// <summary>
	/// A key and its value.
	/// </summary>
	public class SpcfPair<K, V>
	{
		private readonly K mKeyItem;
		private readonly V mValueItem;

		public SpcfPair(K keyItem, V valueItem)
		{
			mKeyItem = keyItem;
			mValueItem = valueItem;
		}

		public K KeyItem
		{
			get { return mKeyItem; }
		}

		public V ValueItem
		{
			get { return mValueItem; }
		}
	}
}
