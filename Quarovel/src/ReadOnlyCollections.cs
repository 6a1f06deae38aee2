/*
 * Adapts any sequence to IReadOnlyCollection<T>. A source that already implements it is returned
 * as is. Generic and non-generic collections get live views that forward Count and enumeration.
 * Anything else is copied into a List<T>.
 */
using System.Collections;
using System.Collections.Generic;

internal static class ReadOnlyCollections
{
	public static IReadOnlyCollection<T> AsReadOnlyCollection<T>(IEnumerable<T> source)
	{
		if (source == null)
		{
			throw an.mk("source");
		}
		IReadOnlyCollection<T> readOnlyCollection = source as IReadOnlyCollection<T>;
		if (readOnlyCollection != null)
		{
			return readOnlyCollection;
		}
		ICollection<T> collection = source as ICollection<T>;
		if (collection != null)
		{
			// Wraps instead of copying, so later changes to the collection show through the view.
			return new GenericReadOnlyView<T>(collection);
		}
		ICollection collection2 = source as ICollection;
		if (collection2 != null)
		{
			return new NonGenericReadOnlyView<T>(collection2);
		}
		// Enumerates source once, so Count reflects that snapshot only.
		return new List<T>(source);
	}

	private sealed class NonGenericReadOnlyView<T> : IReadOnlyCollection<T>, IEnumerable<T>, IEnumerable
	{
		private readonly ICollection _collection;

		public int Count => _collection.Count;

		public NonGenericReadOnlyView(ICollection collection)
		{
			if (collection == null)
			{
				throw an.mk("collection");
			}
			_collection = collection;
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (object item in _collection)
			{
				// Each item is cast as it is reached, so an item that is not a T fails
				// mid-enumeration rather than at construction.
				yield return (T)item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Returns the underlying enumerator directly, with no cast to T.
			return _collection.GetEnumerator();
		}
	}

	private sealed class GenericReadOnlyView<T> : IReadOnlyCollection<T>, IEnumerable<T>, IEnumerable
	{
		private readonly ICollection<T> _collection;

		public int Count => _collection.Count;

		public GenericReadOnlyView(ICollection<T> collection)
		{
			if (collection == null)
			{
				throw an.mk("collection");
			}
			_collection = collection;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _collection.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _collection.GetEnumerator();
		}
	}
}
