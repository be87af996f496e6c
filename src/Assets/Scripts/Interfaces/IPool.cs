/// <summary>
/// Object pool contract: Fill preloads itemCount items, Borrow hands one out, and Release returns
/// it.
/// </summary>
public interface IPool<T>
{
	void Fill(int itemCount);

	T Borrow();

	void Release(T item);
}
