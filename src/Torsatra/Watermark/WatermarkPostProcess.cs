/*
 * Implements IWatermarkOutput by writing the bound texture and opacity into the material's
 * "_WatermarkTex" and "_Opaque" properties, then blitting every rendered camera image through that
 * material. Binding again disposes the previous subscription, so only the latest source drives
 * each property.
 */
using System;
using UniRx;
using UnityEngine;

namespace Torsatra.Watermark
{
    public class WatermarkPostProcess : MonoBehaviour, IWatermarkOutput
    {
        [SerializeField]
        private Material material;

        private IDisposable textureSubscription;

        private IDisposable opaqueSubscription;

        private IDisposable transformationSubscription;


        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination, material);
        }


        public void BindTexture(IObservable<Texture> observable)
        {
            if (textureSubscription != null)
            {
                textureSubscription.Dispose();
            }

            textureSubscription = observable.TakeUntilDestroy(this)
                .Subscribe(texture => material.SetTexture("_WatermarkTex", texture));
        }

        public void BindOpaque(IObservable<float> observable)
        {
            if (opaqueSubscription != null)
            {
                opaqueSubscription.Dispose();
            }

            opaqueSubscription = observable.TakeUntilDestroy(this)
                .Subscribe(opaque => material.SetFloat("_Opaque", opaque));
        }
    }
}
