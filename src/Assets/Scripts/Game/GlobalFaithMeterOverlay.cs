using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Global faith meter overlay.
/// </summary>
public class GlobalFaithMeterOverlay : MonoBehaviour {

	[SerializeField]
	private GlobalFaith globalFaith;

	private Image globalFaithMeter;

	/// <summary>
	/// Init.
	/// </summary>
	void Start() {
		this.globalFaithMeter = this.GetComponent<Image>();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {
		// Clamped to 0..1, so faith above the maximum (150 of 100 units, say) shows a full bar.
		this.globalFaithMeter.fillAmount = Mathf.Clamp( this.globalFaith.GetGlobalFaith() / this.globalFaith.values.maximumFaithUnits, 0, 1);
	}
}
