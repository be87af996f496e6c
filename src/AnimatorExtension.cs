using UnityEngine;

/// <summary>
/// Enables you to execute <see cref="Animator"/> controller calls from Editor Event fields directly.
/// </summary>
[RequireComponent(typeof (Animator))]
public class AnimatorExtension : MonoBehaviour {
    /// <summary>
    /// Cached once in Awake; RequireComponent keeps an Animator on the same GameObject, so this
    /// stays non-null afterwards.
    /// </summary>
    private Animator animator;

    private void Awake() {
        animator = GetComponent<Animator>();
    }
    
    public void EnableBool(string name) {
        animator.SetBool(name, true);
    }
    
    /// <summary>
    /// The int overloads take a parameter hash id, as returned by Animator.StringToHash.
    /// </summary>
    public void EnableBool(int id) {
        animator.SetBool(id, true);
    }
    
    public void DisableBool(string name) {
        animator.SetBool(name, false);
    }

    public void DisableBool(int id) {
        animator.SetBool(id, false);
    }
}
