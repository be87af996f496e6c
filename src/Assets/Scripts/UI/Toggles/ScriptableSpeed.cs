using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scriptable speed.
/// </summary>
public class ScriptableSpeed : MonoBehaviour {

	[SerializeField]
	private Toggle pauseToggle;
	[SerializeField]
	private Toggle speed1Toggle;
	[SerializeField]
	private Toggle speed2Toggle;
	[SerializeField]
	private Toggle speed3Toggle;

	[System.NonSerialized]
	public bool lockInteractivity;
	private Toggle lastToggle;

	/// <summary>
	/// Sets the speed.
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetSpeed(int index) {
		// The lock blocks both methods.
		if (this.lockInteractivity)
			return;
		// 0 is pause and 1 to 3 are speeds. Any other value is logged and changes nothing.
		switch( index ) {
		case 0:
			this.pauseToggle.isOn = true;
			break;
		case 1:
			this.speed1Toggle.isOn = true;
			break;
		case 2:
			this.speed2Toggle.isOn = true;
			break;
		case 3:
			this.speed3Toggle.isOn = true;
			break;
		default:
			Debug.LogError( "Invalid index", this );
			break;
		}
	}

	/// <summary>
	/// Toggles the pause.
	/// </summary>
	public void TogglePause() {
		if (this.lockInteractivity)
			return;
		/* pause => last toggle was on
		 * unpause => reset last toggle because we should finish execution before next time we pause
		 * 
		 */

		if ( !this.pauseToggle.isOn ) {
			// Pause, store previous state
			if ( this.speed1Toggle.isOn ) {
				// Remembers the running speed so unpausing can restore it. If none is on, the
				// previous value is kept.
				this.lastToggle = this.speed1Toggle;
			} else if ( this.speed2Toggle.isOn ) {
				this.lastToggle = this.speed2Toggle;
			} else if ( this.speed3Toggle.isOn ) {
				this.lastToggle = this.speed3Toggle;
			}
			this.pauseToggle.isOn = true;
		} else {
			// If nothing was chosen before, choose the lowest speed
			if ( this.lastToggle == null ) {
				this.speed1Toggle.isOn = true;
			} else {
				this.lastToggle.isOn = true;
				// Cleared so the next pause records the state afresh.
				this.lastToggle = null;
			}
		}
	}
}
