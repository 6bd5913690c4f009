/*
 * Contract for a shown cell: callers set its visibility, data, texture and activity indicator,
 * give it a non-null scroll rect, and receive string option selections through a callback.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.Pixabay
{
    public interface ICellView
    {
        bool IsVisible { set; }
        RectTransform LocalTransform { get; }
        ICellData CellData { get; set; }
        string ThumbnailId { get; }
        Texture2D Texture { set; }
        bool IsActivityIndicatorActive { set; }
        void SetScrollRect([NotNull] ScrollRect scrollRect);
        void SetOptionSelectAction(Action<string> callback);
    }
}
