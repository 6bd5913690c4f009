using System;
using UniRx;
using UnityEngine;

namespace Torsatra.Watermark.RealtimeTexture
{
    /// <summary>
    /// Realtime texture of the watermark layer: the texture camera, which sees the laid-out
    /// watermark image, renders into a texture the size of the project image, and that texture is
    /// handed on as InputTexture for the post process to lay over the picture.
    /// </summary>
    public class RendererWireFrame : MonoBehaviour, ITextureInput
    {
        [SerializeField]
        private Camera textureCamera;

        /// <summary>
        /// A ReactiveProperty replays the current texture, so a subscriber that binds before Start
        /// still gets the texture made there.
        /// </summary>
        private readonly ReactiveProperty<Texture> rxTexture = new ReactiveProperty<Texture>();

        private RenderTexture renderTexture;

        public ITextureInput InputTexture
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Null, the value before Start, is not sent.
        /// </summary>
        public IObservable<Texture> TextureAsObservable
        {
            get
            {
                return rxTexture.Where(texture => texture != null);
            }
        }

        /// <summary>
        /// Sized like WatermarkController's mask, so the watermark's pixel layout maps one to one.
        /// ProjectManager must already have a project texture.
        /// </summary>
        private void Start()
        {
            var projectTexture = ProjectManager.Instance.GetProjectTexture();
            renderTexture = new RenderTexture(projectTexture.width, projectTexture.height, 24);
            textureCamera.targetTexture = renderTexture;
            rxTexture.Value = renderTexture;
        }

        private void OnDestroy()
        {
            Destroy(renderTexture);
        }
    }
}
