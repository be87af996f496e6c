namespace Priority_Queue
{
	/// <summary>
	/// Represents a fixed sized priority queue.  Nodes must containe a 
	/// unique priority.
	/// </summary>
	/// <typeparam name="TItem">The type of data being stored in the queue.</typeparam>
	/// <typeparam name="TPriority">The type of the priority, must be comparable.</typeparam>
	internal interface IFixedSizePriorityQueue<TItem, in TPriority>
		: IPriorityQueue<TItem, TPriority>
		where TPriority : System.IComparable<TPriority>
	{
		/// <summary>
		/// Resize the queue so it can hold the given number of nodes.
		/// </summary>
		/// <param name="maxNodes"></param>
		void Resize(int maxNodes);

		/// <summary>
		/// Returns the maximum nodes the queue can hold.
		/// </summary>
		int MaxSize { get; }
	}
}
