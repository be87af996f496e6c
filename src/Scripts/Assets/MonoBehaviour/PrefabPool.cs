/*
 * Keeps inactive copies of a prefab as children of this object for reuse. Start builds the stack,
 * pushes existing children, then tops it up to prefillCount, so Borrow, Release and Fill need
 * Start to have run. Borrow pops or instantiates, then activates. Release deactivates, reparents
 * here and pushes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : MonoBehaviour, IPool<GameObject>
{
	[SerializeField]
	private GameObject prefab;

	[SerializeField]
	private int prefillCount;

	[SerializeField]
	private bool prefillInScene;

	private Stack<GameObject> pool;

	private void Start()
	{
		pool = new Stack<GameObject>(prefillCount);

		AddExistingItems();
		// Existing children count toward the target: with 3 children and prefillCount 5, only 2
		// copies are instantiated.
		Fill(prefillCount);
	}

	void AddExistingItems()
	{
		var childCount = transform.childCount;
		for (var i = 0; i < childCount; i++) {
			var item = transform.GetChild(i).gameObject;
			InternalRelease(item);
		}
	}

	public void Fill(int itemCount)
	{
		while (pool.Count < itemCount) {
			// When a new copy fails validation, the loop ends instead of repeating.
			if (!InternalRelease(NewItem(transform))) {
				break;
			}
		}
	}

	GameObject NewItem(Transform parent)
	{
		return Instantiate(prefab, parent);
	}

	#region IPool implementation

	bool ValidateItem(GameObject item)
	{
		if (item == null) {
			Debug.LogWarning("GameObject is null");
			return false;
		}

		return true;
	}

	void PrepareForRelease(GameObject item)
	{
		item.SetActive(false);
		item.transform.SetParent(transform, false);
	}

	void PrepareForBorrow(GameObject item, Transform newParent)
	{
		item.transform.SetParent(newParent, false);
		item.SetActive(true);
	}

	public GameObject Borrow()
	{
		return Borrow(transform);
	}

	public GameObject Borrow(Transform parent)
	{
		// An empty stack instantiates straight under the requested parent.
		var item = (pool.Count > 0) ? pool.Pop() : NewItem(parent);
		PrepareForBorrow(item, parent);
		return item;
	}

	public T BorrowComponent<T>() where T : Component
	{
		return Borrow().GetComponent<T>();
	}

	public void Release(GameObject item)
	{
		InternalRelease(item);
	}

	public void Release<T>(T item) where T : Component
	{
		InternalRelease(item.gameObject);
	}

	bool InternalRelease(GameObject item)
	{
		if (!ValidateItem(item)) {
			return false;
		}

		PrepareForRelease(item);
		pool.Push(item);
		return true;
	}
	#endregion
}
