using UnityEngine;

/// <summary>
/// Initializer.
/// </summary>
public class Initializer : MonoBehaviour {

	[SerializeField]
	private Initializable[] initializables;

	/// <summary>
	/// Init.
	/// </summary>
	void Awake() {
		// Called in array order during Awake, before any of them get Start.
		for( var i = 0; i < this.initializables.Length; i++ ) {
			this.initializables[i].Initialize();
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy() {
		// Deinitialized in the same order as initialized, not reversed.
		for( var i = 0; i < this.initializables.Length; i++ ) {
			this.initializables[i].DeInitialize();
		}
	}
}
