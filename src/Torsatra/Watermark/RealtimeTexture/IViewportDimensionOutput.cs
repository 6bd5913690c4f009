/*
 * Consumer bound to a non-null observable of integer viewport sizes.
 */
using System;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace Torsatra.Watermark.RealtimeTexture
{
    public interface IViewportDimensionOutput
    {
        void BindViewportDimension([NotNull] IObservable<Vector2Int> observable);
    }
}
