/*
 * Tints its Image every frame: pressedColor while the cInput action named by keyToDetect is held,
 * and depressedColor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class KeyHighlight : MonoBehaviour
{
	[SerializeField] private Color32 depressedColor;
	[SerializeField] private Color32 pressedColor;
    [SerializeField, KeyAction]
	private string keyToDetect;
	
	Image image;
	
	/// <summary>
	/// Editor Reset defaults: opaque white when released, gray when pressed.
	/// </summary>
	void Reset()
    {
		depressedColor = new Color32(255, 255, 255, 255);
		pressedColor = new Color32(160, 160, 160, 255);
	}
	
	void Awake()
    {
		image = GetComponent<Image>();
	}

	void Update()
    {
		image.color = cInput.GetKey(keyToDetect) ? pressedColor : depressedColor;
	}
}
