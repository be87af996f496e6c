using UnityEngine;

/// <summary>
/// Drives the animator of the advisor's doctrine model: talking, and reactions (like, dislike, indifferent)
/// to what another advisor says, each after a random delay so that the advisors do not move as one.
/// Runs on unscaled time: the game is paused in the underworld.
/// </summary>
public class AdvisorAnimation : MonoBehaviour {
	private static readonly int IdleState = Animator.StringToHash("Idle");
	private static readonly int IdleTrigger = Animator.StringToHash("Idle");
	private static readonly int TalkTrigger = Animator.StringToHash("Talk");
	private static readonly int LikeTrigger = Animator.StringToHash("Like");
	private static readonly int DislikeTrigger = Animator.StringToHash("Dislike");
	private static readonly int IndifferentTrigger = Animator.StringToHash("Indifferent");

	private Animator animator;
	private MinMaxFloat reactionDelay;

	private int pendingReaction;
	private float reactionTimer;

	public void Init(MinMaxFloat reactionDelay) {
		this.reactionDelay = reactionDelay;
	}

	public void SetAnimator(Animator animator) {
		this.animator = animator;
		pendingReaction = 0;
	}

	/// <summary>
	/// Jumps to a random moment of the idle animation.
	/// </summary>
	public void DesyncIdleInstant() {
		if(!animator) return;
		animator.Play(IdleState, 0, Random.value);
	}

	public void TalkAnimation() {
		pendingReaction = 0;
		SetTrigger(TalkTrigger);
	}

	public void LikeAnim() {
		React(LikeTrigger);
	}

	public void DislikeAnim() {
		React(DislikeTrigger);
	}

	public void IndifferentAnim() {
		React(IndifferentTrigger);
	}

	public void Stop() {
		pendingReaction = 0;
		SetTrigger(IdleTrigger);
	}

	void React(int trigger) {
		pendingReaction = trigger;
		reactionTimer = reactionDelay.RandomValue();
	}

	void Update() {
		if(pendingReaction == 0) return;

		reactionTimer -= Time.unscaledDeltaTime;
		if(reactionTimer <= 0f) {
			SetTrigger(pendingReaction);
			pendingReaction = 0;
		}
	}

	void SetTrigger(int trigger) {
		if(animator) {
			animator.SetTrigger(trigger);
		}
	}
}
