using UnityEngine;

/// <summary>
/// Globally available AudioClip arrays for sounds played in menus.
/// </summary>
public class GlobalSFXStore : MonoBehaviour {
    [SerializeField]
    private SFXStore _store;    // General sound library available in every scene through Singleton
    [SerializeField]
    private SFXStoreUI _storeUI; // General menu sound library available in every scene through Singleton
    
    public static SFXStore Store {
        get; private set;
    }
    public static SFXStoreUI StoreUI {
        get; private set;
    }
    
    /// <summary>
    /// The statics stay null until this Awake runs; a second instance overwrites them.
    /// </summary>
    private void Awake() {
        Store = _store;
        StoreUI = _storeUI;
    }
}
