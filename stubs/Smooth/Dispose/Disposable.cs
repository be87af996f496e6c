// Replacement for Smooth.Foundations' Disposable<T> (plugin): holds a borrowed value and hands it back to its pool on Dispose; only the members Crest calls.
using System;

namespace Smooth.Dispose
{
	public class Disposable<T> : IDisposable
	{
		public readonly T value;

		private Action<T> dispose;

		public Disposable(T value, Action<T> dispose)
		{
			this.value = value;
			this.dispose = dispose;
		}

		/// <summary>Releases the value once; later calls do nothing.</summary>
		public void Dispose()
		{
			Action<T> action = dispose;
			dispose = null;
			if (action != null)
			{
				action(value);
			}
		}
	}
}
