/*
 * Base for clickable objects that need a collider. Select and Deselect store the state in
 * IsSelected and show or hide selectionNotifier to match.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public abstract class SelectableObject : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private GameObject selectionNotifier;

    //------------------------------------------
    public bool IsSelected
    {
        get;
        // Subclasses can change IsSelected directly without toggling the notifier.
        protected set;
    }

    #endregion

    #region Functions

    private void Awake()
    {
    }

    public virtual void Select()
    {
        IsSelected = true;
        selectionNotifier.SetActive(IsSelected);
    }

    public virtual void Deselect()
    {
        IsSelected = false;
        selectionNotifier.SetActive(IsSelected);
    }

    #endregion
}
