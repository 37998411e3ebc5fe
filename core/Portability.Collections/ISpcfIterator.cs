namespace Intuit.Spc.Foundations.Portability.Collections
{
	/// <summary>
	/// Iterates over the items of a collection.
	/// </summary>
	public interface ISpcfIterator<T>
	{
		/// <summary>Whether another item follows.</summary>
		bool HasNext();

		/// <summary>Moves to the next item and returns it.</summary>
		T Next();
	}
}
