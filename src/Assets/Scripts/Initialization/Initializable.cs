using UnityEngine;

/// <summary>
/// Behaviour which can be intialized
/// </summary>
public abstract class Initializable : MonoBehaviour {

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public abstract void Initialize();

	/// <summary>
	/// De-initialize this instance.
	/// </summary>
	public virtual void DeInitialize() {
	}

}
