/*
 * Drives the chronicler's Animator through triggers and a bool whose parameter names come from the
 * inspector, exposed through a static instance set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

public class ChroniclerAnimator : MonoBehaviour
{
	[SerializeField] private Animator animator;

	public static ChroniclerAnimator instance { get; private set; }

	[Header("Tutorial")]
	public Transform tutorialFocus;

	[Header("Animation Trigger Strings")]
	[SerializeField] private string saluteString;
	[SerializeField] private string saluteCompleteString;
	[SerializeField] private string talkString;
	[SerializeField] private string exitString;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	public void Salute()
	{
		animator.SetTrigger(saluteString);
	}
	public void Talk()
	{
		animator.SetTrigger(talkString);
	}
	public void Exit()
	{
		animator.SetTrigger(exitString);
	}
	public void SetSaluteCompelte(bool complete)
	{
		animator.SetBool(saluteCompleteString, complete);
	}

	/// <summary>
	/// Clears salute-complete before firing a literal Idle trigger, unlike the configurable trigger
	/// names above.
	/// </summary>
	public void Idle()
	{
		SetSaluteCompelte(false);
		animator.SetTrigger("Idle");
	}
}
