/*
 * Source of viewport sizes as an observable of integer two-dimensional vectors.
 */
using System;
using UniRx;
using UnityEngine;

namespace Torsatra.Watermark.RealtimeTexture
{
    public interface IViewportDimensionInput
    {
        IObservable<Vector2Int> ViewportDimensionAsObservable { get; }
    }
}
