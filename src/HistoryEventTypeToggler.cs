/*
 * Thin wrapper exposing a sibling Toggle's state and change event plus an Image's sprite. The
 * Toggle is fetched once on first access and then cached.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Toggle))]
public class HistoryEventTypeToggler : MonoBehaviour
{
	public Image image;

	private Toggle toggle;
	public Toggle Toggle
	{
		get { return toggle ?? (toggle = GetComponent<Toggle>()); }
	}
	
	public Sprite Sprite
	{
		get { return image.sprite; }
		
		set { image.sprite = value; }
	}
	
	public Boolean IsOn
	{
		get { return Toggle.isOn; }
		
		set { Toggle.isOn = value; }
	}
	
	public UnityEvent<Boolean> OnValueChanged
	{
		get { return Toggle.onValueChanged; }
	}
}
