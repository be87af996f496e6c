/*
 * Component holding one Inspector-editable flag, blocksZoom, which defaults to true.
 */
using UnityEngine;

public class MouseFunctionBlocker : MonoBehaviour
{
	public bool blocksZoom = true;
}
