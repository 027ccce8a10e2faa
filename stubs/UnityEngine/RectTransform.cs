// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    // Keeps anchors, pivot, size and offsets; rect is computed from them and the parent's rect.
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// No member here changes the anchors, so both stay at (0.5, 0.5) and rect's size is
        /// sizeDelta alone, whatever the parent's size; in Unity, the anchorMin and anchorMax
        /// properties let a rect stretch with its parent.
        /// </summary>
        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPositionValue.x, localPositionValue.y); }
            set { localPositionValue = new Vector3(value.x, value.y, localPositionValue.z); }
        }

        Vector2 ParentSize
        {
            get
            {
                RectTransform p = parentRef as RectTransform;
                if (p is null)
                {
                    return new Vector2(Screen.width, Screen.height);
                }
                Rect r = p.rect;
                return new Vector2(r.width, r.height);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = ps.x * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
                float h = ps.y * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get
            {
                return new Vector2(anchoredPosition.x - sizeDeltaValue.x * pivotValue.x, anchoredPosition.y - sizeDeltaValue.y * pivotValue.y);
            }
            set
            {
                Vector2 max = offsetMax;
                SetOffsets(value, max);
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                return new Vector2(anchoredPosition.x + sizeDeltaValue.x * (1f - pivotValue.x), anchoredPosition.y + sizeDeltaValue.y * (1f - pivotValue.y));
            }
            set
            {
                Vector2 min = offsetMin;
                SetOffsets(min, value);
            }
        }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            sizeDeltaValue = new Vector2(max.x - min.x, max.y - min.y);
            anchoredPosition = new Vector2(min.x + sizeDeltaValue.x * pivotValue.x, min.y + sizeDeltaValue.y * pivotValue.y);
        }
    }
}
