/*
 * Once at start, picks one random weight between min and max and applies that same weight to a
 * single blend shape index on every listed skinned mesh renderer.
 */
using UnityEngine;

public class BlendShapeRandomizer : MonoBehaviour 
{
    [SerializeField]
    private int blendShape; 

    [SerializeField]
    private float min; 

    [SerializeField]
    private float max;

    [SerializeField]
    private bool extremesOnly;

    [SerializeField]
    private SkinnedMeshRenderer[] meshes;
    
	void Start () 
    {
        float val = Random.Range(min, max);
        // With extremesOnly the roll snaps to the nearer bound. For example, with min 0 and max
        // 100, a roll of 37 is below the midpoint 50 and becomes 0, so only the two bounds can
        // occur.
        if(extremesOnly)
        {
            float mid = (min + max) / 2.0f;
            if(val < mid) 
            {
                val = min;
            }
            else 
            {
                val = max;
            }
        }

        foreach (var mesh in meshes) 
        {
            // Null entries and meshes with fewer blend shapes than the index are skipped instead
            // of causing an error.
            if (mesh != null && blendShape < mesh.sharedMesh.blendShapeCount) 
            {
                mesh.SetBlendShapeWeight(blendShape, val);
            }
        }
    }
}
