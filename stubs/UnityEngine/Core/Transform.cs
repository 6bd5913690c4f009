// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, sibling order, plain position/scale and rect maths (no rotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 rawPosition;               // localPosition (for a RectTransform: anchoredPosition, z)
        internal Vector3 scale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>With worldPositionStays the world position and scale are kept, else the local values.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is not null && parent.destroyed) parent = null;
            if (parent == parentTransform) return;
            for (var t = parent; t != null; t = t.parentTransform)
                if (t == this) { Debug.LogError("Cannot set the parent of '" + name + "' to itself or a child."); return; }
            bool wasLive = go.IsLive;
            Vector3 world = position, worldScale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                Vector3 ps = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
                scale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
                position = world;
            }
            Engine.LiveChanged(go, wasLive);
        }

        public void SetSiblingIndex(int index)
        {
            // A transform without a parent keeps its place here; Unity reorders it among the
            // scene's root objects.
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(System.Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// Walks a copy of the child list taken when the loop starts; Unity's enumerator reads each
        /// child by index as it goes, so reparenting inside a loop can give other results.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public virtual Vector3 localPosition
        {
            get => rawPosition;
            set => rawPosition = value;
        }

        public Vector3 localScale
        {
            get => scale;
            set => scale = value;
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null) return scale;
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        /// <summary>A point of this transform's local space in world space (through each parent's position and scale).</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            // Rotation plays no part: a point is only scaled and offset at each level, while
            // Unity's TransformPoint also applies each transform's rotation.
            Vector3 lp = localPosition;
            var p = new Vector3(lp.x + scale.x * point.x, lp.y + scale.y * point.y, lp.z + scale.z * point.z);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 lp = localPosition;
            return new Vector3(Div(p.x - lp.x, scale.x), Div(p.y - lp.y, scale.y), Div(p.z - lp.z, scale.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        internal virtual void CopyFrom(Transform other)
        {
            rawPosition = other.rawPosition;
            scale = other.scale;
        }
    }

    public class RectTransform : Transform
    {
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        /// <summary>
        /// Setting the anchors sends no OnRectTransformDimensionsChange here, even when the rect's
        /// size changes; Unity notifies the object's components whenever its rect changes size.
        /// </summary>
        public Vector2 anchorMin { get => anchorMinValue; set => anchorMinValue = value; }
        public Vector2 anchorMax { get => anchorMaxValue; set => anchorMaxValue = value; }
        public Vector2 pivot { get => pivotValue; set => pivotValue = value; }
        /// <summary>A change of size tells the object's components (OnRectTransformDimensionsChange), as Unity does.</summary>
        public Vector2 sizeDelta
        {
            get => sizeDeltaValue;
            set
            {
                if (sizeDeltaValue == value) return;
                sizeDeltaValue = value;
                Messages.Deliver(gameObject, "OnRectTransformDimensionsChange", null);
            }
        }

        /// <summary>The pivot's position relative to the anchors' reference point.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(rawPosition.x, rawPosition.y);
            set => rawPosition = new Vector3(value.x, value.y, rawPosition.z);
        }

        /// <summary>
        /// Read-only here; Unity's anchoredPosition3D also has a setter.
        /// </summary>
        public Vector3 anchoredPosition3D => rawPosition;

        private Vector2 ParentSize => parentTransform is RectTransform p ? p.rect.size : new Vector2(0f, 0f);

        /// <summary>The rect in local space: size from sizeDelta and the parent's size between the anchors; origin at -pivot*size.</summary>
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = sizeDeltaValue.x + ps.x * (anchorMaxValue.x - anchorMinValue.x);
                float h = sizeDeltaValue.y + ps.y * (anchorMaxValue.y - anchorMinValue.y);
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        // The anchors' reference point (between the anchors, weighted by the pivot) in the parent's local space.
        private Vector2 AnchorReference()
        {
            if (!(parentTransform is RectTransform p)) return new Vector2(0f, 0f);
            Rect r = p.rect;
            float rx = anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x;
            float ry = anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y;
            return new Vector2(r.x + r.width * rx, r.y + r.height * ry);
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 a = AnchorReference();
                return new Vector3(rawPosition.x + a.x, rawPosition.y + a.y, rawPosition.z);
            }
            set
            {
                Vector2 a = AnchorReference();
                rawPosition = new Vector3(value.x - a.x, value.y - a.y, value.z);
            }
        }

        /// <summary>Lower-left corner relative to the lower-left anchor.</summary>
        public Vector2 offsetMin
        {
            get => new Vector2(rawPosition.x - sizeDeltaValue.x * pivotValue.x, rawPosition.y - sizeDeltaValue.y * pivotValue.y);
            set
            {
                Vector2 d = value - offsetMin;
                // The size changes without the OnRectTransformDimensionsChange that the sizeDelta
                // setter sends (offsetMax does the same); Unity sends it for offset changes too.
                sizeDeltaValue = sizeDeltaValue - d;
                anchoredPosition += new Vector2(d.x * (1f - pivotValue.x), d.y * (1f - pivotValue.y));
            }
        }

        /// <summary>Upper-right corner relative to the upper-right anchor.</summary>
        public Vector2 offsetMax
        {
            get => new Vector2(rawPosition.x + sizeDeltaValue.x * (1f - pivotValue.x), rawPosition.y + sizeDeltaValue.y * (1f - pivotValue.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDeltaValue = sizeDeltaValue + d;
                anchoredPosition += new Vector2(d.x * pivotValue.x, d.y * pivotValue.y);
            }
        }

        /// <summary>Fills four corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null array or one with fewer than four elements throws here; Unity logs an error
            // and returns.
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform o)
            {
                anchorMinValue = o.anchorMinValue; anchorMaxValue = o.anchorMaxValue;
                pivotValue = o.pivotValue; sizeDeltaValue = o.sizeDeltaValue;
            }
        }
    }
}
