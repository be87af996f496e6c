/*
 * Keeps at most one GameObject of a list active, chosen by index; Start applies the starting index
 * and SetIndex switches from the current object to another.
 */
using UnityEngine;

public class GameObjectArray : MonoBehaviour {

	[SerializeField]
	private GameObject[] objects;

	[SerializeField]
	private int initialIndex;
	public int count { get { return objects.Length;} }

	private int activeIndex = -1;

	protected virtual void Start() {
		// -1 means no index yet, so a SetIndex call made before Start keeps its choice over
		// initialIndex.
		if ( this.activeIndex < 0 ) {
			this.activeIndex = this.initialIndex;
		}
		// Disable all the other game objects
		for( var i = 0; i < this.objects.Length; i++ ) {
			var go = this.objects[ i ];
			if ( go ) {
				go.SetActive( i == this.activeIndex );
			}
		}
	}

	public virtual bool SetIndex(int index) {
		if ( index != this.activeIndex && this.objects.Length > 0 ) {
			if ( activeIndex >= 0 ) {
				var go = this.objects[ this.activeIndex ];
				if ( go) {
					go.SetActive( false );
				}
			}
			// Out-of-range input is clamped, e.g. 9 with 3 objects selects 2.
			this.activeIndex = Mathf.Clamp( index, 0, this.objects.Length - 1 );
			var go2 = this.objects[ this.activeIndex ];
			if ( go2 ) {
				go2.SetActive( true );
			}
			// Index has been successfully set
			return true;
		}
		return false;
	}
}
