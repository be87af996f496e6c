/*
 * Shows a commandment foundation as condition, verb and target images and can highlight them for a
 * while. Set picks each sprite by matching a foundation field against the sprite lists in the
 * given values. It swaps the condition or target background to the association sprite when that
 * slot is flagged as altered. Highlight runs one timed coroutine that turns highlighting on,
 * waits, then turns it off. Disabling the component also turns highlighting off, so a highlight
 * cut short by the wait never stays on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CommandmentGUI : MonoBehaviour
{
	public Image conditionBackground;
	public Image condition;
	public Image action;
	public Image targetBackground;
	public Image target;

	void OnDisable()
	{
		// Remove highlighting at pause menu, when disabled.
		SetHighlight(false);
	}

	#region Get/Set

	/// <summary>
	/// Sets the sprites up using the given CommandmentFoundation object.
	/// </summary>
	/// <param name="values"></param>
	/// <param name="foundation"></param>
	/// <param name="conditionAltered"></param>
	/// <param name="targetAltered"></param>
	public void Set(CommandmentValues values, CommandmentFoundation foundation, bool conditionAltered = false, bool targetAltered = false)
	{
		// Each background is chosen on its own, so with targetAltered true and conditionAltered
		// false only the target gets the association background.
		this.conditionBackground.sprite = conditionAltered ? values.associationBackgroundSprite : values.wordBackgroundSprite;
		this.targetBackground.sprite = targetAltered ? values.associationBackgroundSprite : values.wordBackgroundSprite;

		this.condition.sprite = values.wordSprites.Find(
			(CommandmentValues.WordSpritePair pair) => { return pair.word == foundation.condition; }
		).sprite;
		this.condition.enabled = true;

		this.action.sprite = values.verbSprites.Find(
			(CommandmentValues.VerbSpritePair pair) => { return pair.verb == foundation.action; }
		).sprite;

		this.target.sprite = values.wordSprites.Find(
			(CommandmentValues.WordSpritePair pair) => { return pair.word == foundation.target; }
		).sprite;
		this.target.enabled = true;
	}

	#endregion

	public void Highlight(float duration)
	{
		// Stop any previous highlights
		StopAllCoroutines();

		// All coroutines stop first, so a second call cancels the pending switch-off and the
		// highlight lasts the new duration, counted from the latest call.
		StartCoroutine(HighlightRoutine(duration));
	}

	IEnumerator HighlightRoutine(float duration)
	{
		SetHighlight(true);
		yield return new WaitForSeconds(duration);
		SetHighlight(false);
	}

	void SetHighlight(bool value)
	{
		var highlighter = ObjectHighlighter.GetInstance();

		// Without a highlighter instance nothing is switched on or off. Only the two backgrounds
		// and the verb image are highlighted, not the condition and target word images.
		if(highlighter != null)
		{
			highlighter.HighlightObject(this.conditionBackground.gameObject, value);
			highlighter.HighlightObject(this.action.gameObject, value);
			highlighter.HighlightObject(this.targetBackground.gameObject, value);
		}
	}
}
