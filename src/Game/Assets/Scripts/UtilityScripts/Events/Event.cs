using System;

namespace Events
{
	/// <summary>
	/// An event with one argument that listeners can be added to and removed from.
	/// </summary>
	public class Event<T>
	{
		private Action<T> listeners;

		public void AddListener(Action<T> listener)
		{
			listeners += listener;
		}

		public void RemoveListener(Action<T> listener)
		{
			listeners -= listener;
		}

		public void RemoveAllListeners()
		{
			listeners = null;
		}

		public void Invoke(T value)
		{
			if (listeners != null)
			{
				listeners(value);
			}
		}
	}
}
