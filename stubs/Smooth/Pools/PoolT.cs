// Replacement for Smooth.Foundations' Pool<T> (plugin): a pool that really reuses the objects released to it, only the members Crest calls.
using System;
using System.Collections.Generic;
using Smooth.Dispose;

namespace Smooth.Pools
{
	public class Pool<T> : IClearablePool
	{
		private readonly Stack<T> values = new Stack<T>();
		private readonly Func<T> create;
		private readonly Action<T> reset;

		/// <param name="create">Makes a new object when the pool is empty.</param>
		/// <param name="reset">Cleans an object as it is released to the pool.</param>
		public Pool(Func<T> create, Action<T> reset)
		{
			if (create == null)
			{
				throw new ArgumentNullException("create");
			}
			if (reset == null)
			{
				throw new ArgumentNullException("reset");
			}
			this.create = create;
			this.reset = reset;
			Pool.Register(this);
		}

		/// <summary>A released object if there is one, otherwise a new one.</summary>
		public T Borrow()
		{
			lock (values)
			{
				if (values.Count > 0)
				{
					return values.Pop();
				}
			}
			return create();
		}

		/// <summary>Resets the object and keeps it for the next Borrow.</summary>
		public void Release(T value)
		{
			if (value == null)
			{
				return;
			}
			reset(value);
			lock (values)
			{
				values.Push(value);
			}
		}

		/// <summary>Borrows an object wrapped so that disposing the wrapper releases it.</summary>
		public Disposable<T> BorrowDisposable()
		{
			return new Disposable<T>(Borrow(), Release);
		}

		void IClearablePool.Clear()
		{
			lock (values)
			{
				values.Clear();
			}
		}
	}
}
