using System.Collections.Generic;

namespace Intuit.Spc.Foundations.Portability.Collections
{
	/// <summary>
	/// Iterates over a copy of the items it was given, so a later change of their collection
	/// does not disturb it. HasNext looks ahead without moving; MoveNext moves to the next item,
	/// which Current then gives.
	/// </summary>
	public class SpcfIterator<T> : ISpcfIterator<T>
	{
		private readonly List<T> mItems;
		private int mIndex = -1;

		public SpcfIterator(IEnumerable<T> items)
		{
			mItems = new List<T>(items);
		}

		public bool HasNext()
		{
			return mIndex + 1 < mItems.Count;
		}

		public bool MoveNext()
		{
			if (!HasNext())
			{
				return false;
			}
			mIndex++;
			return true;
		}

		public T Current
		{
			get { return mItems[mIndex]; }
		}

		/// <exception cref="System.InvalidOperationException">when no item follows</exception>
		public T Next()
		{
			if (!MoveNext())
			{
				throw new System.InvalidOperationException("No more items.");
			}
			return Current;
		}
	}
}
