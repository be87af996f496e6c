/*
 * Makes sure the attached camera renders a depth texture, in the editor as well as in play, by
 * switching its depth texture mode from None to Depth.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CameraDepth : MonoBehaviour {
		private Camera curCam;
        private void Start () {

        }


        // Update is called once per frame

        private void Update () {
                // The camera is only fetched on this frame, so the mode is set from the next frame
                // on; modes other than None are left as they are.
                if (!curCam) {
                        curCam = GetComponent<Camera> ();
                        return;
                }
                if (curCam.depthTextureMode == DepthTextureMode.None) {
                        curCam.depthTextureMode = DepthTextureMode.Depth;

                }
        }
}
