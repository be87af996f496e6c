// Replacement for Smooth.Foundations' Slinq (plugin): the chained operators Crest calls after .Slinq(), done with System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Smooth.Slinq
{
	public struct Slinq<T>
	{
		private readonly IEnumerable<T> source;

		public Slinq(IEnumerable<T> source)
		{
			this.source = source;
		}

		public Slinq<T> Where(Func<T, bool> predicate)
		{
			return new Slinq<T>(Enumerable.Where(source, predicate));
		}

		public Slinq<U> Select<U>(Func<T, U> selector)
		{
			return new Slinq<U>(Enumerable.Select(source, selector));
		}

		public List<T> ToList()
		{
			return Enumerable.ToList(source);
		}
	}
}
