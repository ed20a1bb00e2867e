// Stand-in for UnityEngine.RectTransform: the transform of a uGUI object, a rectangle of sizeDelta around its pivot
// (its anchors meet at one point, so the rectangle is its size).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>Where the position sits in the rectangle: (0, 0) its bottom left, (1, 1) its top right.</summary>
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; }

        /// <summary>The rectangle around the pivot, in the transform's own space.</summary>
        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}
