/*
 * Switches a Canvas between two sorting orders. Start selects offSort.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasSortFlip : MonoBehaviour
{
	[SerializeField]
	int offSort;
	[SerializeField]
	int onSort;

	Canvas canvas;

	void Awake()
	{
		canvas = GetComponent<Canvas>();
	}

	void Start()
	{
		Switch(false);
	}

	public void Switch(bool on)
	{
		// prevent Canvas.enabled=false exception
		if (!isActiveAndEnabled)
			return;
			
		// Overriding is needed, or a nested canvas ignores its own sortingOrder.
		canvas.overrideSorting = true;
		canvas.sortingOrder = on ? onSort : offSort;
	}
}
