/*
 * Scrolls a shared water material's wave pattern over time, in play mode and in the editor: each
 * frame it scales the material's wave speed by elapsed time and wave scale, then writes the
 * wrapped result back as the wave offset.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    public class WaterBasic : MonoBehaviour
    {
        private void Update()
        {
            var renderer = GetComponent<Renderer>();
            if (!renderer)
            {
                return;
            }

            var sharedMaterial = renderer.sharedMaterial;
            if (!sharedMaterial)
            {
                return;
            }
            
            Vector4 waveSpeed = sharedMaterial.GetVector("WaveSpeed");
            float waveScale = sharedMaterial.GetFloat("_WaveScale");

            float t = (Time.time / 20);

            Vector4 offset4 = waveSpeed * (t * waveScale);
            // Mathf.Repeat wraps each component into [0, 1), e.g. 2.3 becomes 0.3, so the offset
            // stays bounded as time grows.
            Vector4 offsetClamped = new Vector4(Mathf.Repeat(offset4.x, 1.0f), Mathf.Repeat(offset4.y, 1.0f), Mathf.Repeat(offset4.z, 1.0f), Mathf.Repeat(offset4.w, 1.0f));
            sharedMaterial.SetVector("_WaveOffset", offsetClamped);
        }
    }
}
