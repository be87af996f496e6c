/*
 * Shows one sprite from a list on this object's SpriteRenderer, chosen by index.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteArray : MonoBehaviour {
	public Sprite[] sprites;

	private SpriteRenderer spriteRenderer;

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void SetIndex(int index)
	{
		if (sprites.Length <= 0)
			return;
		
		// With 4 sprites, index -2 shows sprite 0 and index 9 shows sprite 3.
		index = Mathf.Clamp(index, 0, sprites.Length - 1);
		spriteRenderer.sprite = sprites[index];
	}
}
