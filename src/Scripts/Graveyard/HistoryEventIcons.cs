/*
 * Looks up history-event sprites by list position, where each event type's integer value is its
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu]
public class HistoryEventIcons : ScriptableObject
{
	[EventIconType]
	public List<Sprite> sprites = new List<Sprite>(24);

	public Sprite GetSprite (HistoryEvents.EventType eventType)
	{
		return this.sprites[(int) eventType];
	}

	/// <summary>
	/// Pairs each sprite with its index and returns every event type whose slot holds this sprite.
	/// </summary>
	public IEnumerable<HistoryEvents.EventType> SpriteEventTypes (Sprite sprite)
	{
		return
			IEnumerableExtension.Zip(this.sprites, Enumerable.Range(0, this.sprites.Count), Utility.Tuple.Create)
			.Where(t => t.Item1 == sprite)
			.Select(t => t.Item2)
			.Cast<HistoryEvents.EventType>();
	}
}
