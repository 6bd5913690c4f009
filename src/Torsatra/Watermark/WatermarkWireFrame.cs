/*
 * In Awake, assigns the controller's output and input texture from serialized references, so both
 * are set before WatermarkController.Start binds them, since Awake runs before any Start in a
 * scene.
 */
using Torsatra.Watermark.RealtimeTexture;
using UnityEngine;

namespace Torsatra.Watermark
{
    public class WatermarkWireFrame : MonoBehaviour
    {
        [SerializeField]
        private WatermarkPostProcess watermarkPostProcess;

        [SerializeField]
        private WatermarkController watermarkController;

        [SerializeField]
        private RendererWireFrame rendererWireFrame;


        private void Awake()
        {
            watermarkController.WatermarkOutput = watermarkPostProcess;
            watermarkController.InputTexture = rendererWireFrame.InputTexture;
        }
    }
}
