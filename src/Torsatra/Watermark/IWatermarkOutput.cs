/*
 * Consumer that is bound to a Texture stream and a float stream for its opaque value.
 */
using System;
using UniRx;
using UnityEngine;

namespace Torsatra.Watermark
{
    public interface IWatermarkOutput
    {
        void BindTexture(IObservable<Texture> texture);
        void BindOpaque(IObservable<float> opaque);
    }
}
