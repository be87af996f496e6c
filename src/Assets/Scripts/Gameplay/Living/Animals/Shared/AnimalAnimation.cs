/*
 * Drives an animal's Animator: each action method clears every state bool, then sets the one for
 * that action, while Success and Idle fire triggers. InitAnimatorIDs resolves parameter IDs once
 * from configurable names. Idle triggers are named Idle0, Idle1 and so on, up to the animal's
 * idleAnimationCount.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[SelectionBase]
public class AnimalAnimation : AnimationBase {
	[Header("Animal")]
	[SerializeField] Animal animal;

	/// <summary>
	/// An ID of zero is treated as absent, so the matching parameter is never set.
	/// </summary>
	int eatingID, restingID, matingID, successID, attackingID;
	int[] idleIDs;

	[Header("Additional animator variable names")]
	[SerializeField] string
		eatingAnimName = "Eating",
		restingAnimName = "Resting",
		matingAnimName = "Mating",
		successAnimName = "Success",
		attackingAnimName = "Attacking";

	protected override void InitAnimatorIDs () {
		base.InitAnimatorIDs();
		eatingID = SetUpAnimatorIDByString(eatingAnimName);
		restingID = SetUpAnimatorIDByString(restingAnimName);
		matingID = SetUpAnimatorIDByString(matingAnimName);
		successID = SetUpAnimatorIDByString(successAnimName);
		attackingID = SetUpAnimatorIDByString(attackingAnimName);
		// Falls back to the sibling Animal component, whose aValues must already be available to
		// size the idle ID array.
		if(animal == null)
			animal = GetComponent<Animal>();
		idleIDs = Memory.NewArray<int>(animal.aValues.idleAnimationCount);
		for(int i = 0; i < animal.aValues.idleAnimationCount; i++) {
			idleIDs[i] = SetUpAnimatorIDByString(string.Format("Idle{0}", i));
		}
		RotateWithTerrain = true;
	}

	protected override void DisableAllAnimationBools () {
		base.DisableAllAnimationBools();
		if(eatingID != 0)
			animator.SetBool(eatingID, false);
		if(restingID != 0)
			animator.SetBool(restingID, false);
		if(matingID != 0)
			animator.SetBool(matingID, false);
		if(successID != 0)
			animator.SetBool(successID, false);
		if(attackingID != 0)
			animator.SetBool(attackingID, false);
	}

	public void Mate () {
		DisableAllAnimationBools();
		if(matingID != 0)
			animator.SetBool(matingID, true);
	}

	public void Eat () {
		DisableAllAnimationBools();
		if(eatingID != 0)
			animator.SetBool(eatingID, true);
	}

	public void Rest () {
		DisableAllAnimationBools();
		if(restingID != 0)
			animator.SetBool(restingID, true);
	}

	public void Attack () {
		DisableAllAnimationBools();
		if(attackingID != 0)
			animator.SetBool(attackingID, true);
	}

	public void Success () {
		DisableAllAnimationBools();
		if(successID != 0)
			animator.SetTrigger(successID);
	}

	/// <summary>
	/// Does not clear the state bools. The index must lie in 0 to idleAnimationCount - 1, or the
	/// array access throws.
	/// </summary>
	public void Idle (int index) {
		animator.SetTrigger(idleIDs[index]);
	}
}
