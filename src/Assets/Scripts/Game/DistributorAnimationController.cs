using UnityEngine;

/// <summary>
/// Distributor animation controller.
/// </summary>
public class DistributorAnimationController : MonoBehaviour {

	private FollowerAnimation animation;

	/// <summary>
	/// Init.
	/// </summary>
	void Awake() {
		// Needs a FollowerAnimation on the same GameObject. Otherwise this is null and every later
		// call throws.
		this.animation = this.GetComponent<FollowerAnimation>();
	}

	/// <summary>
	/// Fooddisappear the specified index.
	/// </summary>
	/// <param name="index">Index.</param>
	public void FoodDisappear(int index) {
		// Hides the tool at this index and then plays Success.
		this.animation.EnableTool(index, false);
		this.animation.Success();
	}

	/// <summary>
	/// Alls the food disappear.
	/// </summary>
	public void AllFoodDisappear() {
		this.animation.DisableAllTools();
		this.animation.Success();
	}

	/// <summary>
	/// Irons the dissappear.
	/// </summary>
	public void IronDissappear() {
		// Unlike the food methods, this hides tool slot 1 without playing Success.
		this.animation.EnableTool(1, false);
	}
}
