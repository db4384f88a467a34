/*
 * Sets the main camera to orthographic or perspective projection from the given bool.
 */
using UnityEngine;

namespace DigitalRubyShared
{
    public class DemoScriptZoomPanCamera : MonoBehaviour
    {
        public void OrthographicCameraOptionChanged(bool orthographic)
        {
            Camera.main.orthographic = orthographic;
        }
    }
}
