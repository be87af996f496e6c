/*
 * Toggles a fish mesh's renderer, hiding it each time the object is enabled until MakeVisible is
 * called.
 */
using UnityEngine;

public class BlueFish : MonoBehaviour
{

    [SerializeField]
    SkinnedMeshRenderer fishRenderer;


    private void OnEnable()
    {
        MakeInvisible();

    }

    public void MakeVisible()
    {
        fishRenderer.enabled = true;
    }

    public void MakeInvisible()
    {
        fishRenderer.enabled = false;
    }
}
