/*
 * Each frame, lights the home huts of followers to whom the hovered or current commandment's
 * condition word applies, and unlights all other huts. On disable, it clears the WordHighlight
 * flag on every follower's hut so none stay lit.
 */
using UnityEngine;

public class WordHighlight : MonoBehaviour
{
	private void OnDisable()
	{
		int count = this.map.followers.Count;
		for (int i = 0; i < count; i++)
		{
			Hut homeHut = this.map.followers[i].homeHut;
			if (homeHut)
			{
				homeHut.HighlightHut(Hut.HighlightedBy.WordHighlight, false);
			}
		}
	}

	private void Update()
	{
		Word hoverCondition = this.cmdManager.hoverCmd.foundation.condition;
		Word currentCondition = this.cmdManager.currentCmd.foundation.condition;
		int count = this.map.followers.Count;
		for (int i = 0; i < count; i++)
		{
			Follower follower = this.map.followers[i];
			if (follower.homeHut)
			{
				// Word.Unassigned means the commandment has no condition, so it is skipped rather
				// than tested against the follower.
				if ((hoverCondition != Word.Unassigned && follower.IsApplicable(hoverCondition)) || (currentCondition != Word.Unassigned && follower.IsApplicable(currentCondition)))
				{
					follower.homeHut.HighlightHut(Hut.HighlightedBy.WordHighlight, true);
				}
				else
				{
					follower.homeHut.HighlightHut(Hut.HighlightedBy.WordHighlight, false);
				}
			}
		}
	}

	[SerializeField]
	private Map map;

	[SerializeField]
	private CommandmentManager cmdManager;
}
