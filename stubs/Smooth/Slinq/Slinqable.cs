// Replacement for Smooth.Foundations' Slinqable (plugin): the .Slinq() extension that starts a query over a collection.
using System.Collections.Generic;

namespace Smooth.Slinq
{
	public static class Slinqable
	{
		public static Slinq<T> Slinq<T>(this IEnumerable<T> source)
		{
			return new Slinq<T>(source);
		}
	}
}
