/*
 * Source that exposes textures as an observable stream.
 */
using System;
using UniRx;
using UnityEngine;

namespace Torsatra.Watermark.RealtimeTexture
{
    public interface ITextureInput
    {
        IObservable<Texture> TextureAsObservable { get; }
    }
}
