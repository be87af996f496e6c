/*
 * Shows the global faith value, rounded up to a whole number, between prefix and suffix,
 * refreshing only when the timer's AddTime returns true.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalFaithPercentText : MonoBehaviour {

	[SerializeField]
	private GlobalFaith globalFaith;
	[SerializeField]
	private string prefix;
	[SerializeField]
	private string suffix;
	[SerializeField]
	private float updateInterval;

	private Text globalFaithText;
	private Timer textUpdateTimer = new Timer();

	void Start() {
		// Falls back to the GlobalFaith on the current map when none is assigned.
		if ( !this.globalFaith ) {
			this.globalFaith = Map.current.GetComponent<GlobalFaith>();
		}
		this.globalFaithText = this.GetComponent<Text>();
		this.textUpdateTimer.delay = this.updateInterval;
	}

	void Update() {
		if ( this.textUpdateTimer.AddTime( Time.deltaTime ) ) {
			this.globalFaithText.text = string.Format( this.prefix + "{0}" + this.suffix, Mathf.CeilToInt( this.globalFaith.GetGlobalFaith() ) );
		}
	}
}
