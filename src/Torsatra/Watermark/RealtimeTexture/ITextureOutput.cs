/*
 * Consumer that binds to an observable stream of textures.
 */
using System;
using UniRx;
using UnityEngine;

namespace Torsatra.Watermark.RealtimeTexture
{
    public interface ITextureOutput
    {
        void BindTexture(IObservable<Texture> output);
    }
}
