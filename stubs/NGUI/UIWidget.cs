// Stand-in for NGUI's UIWidget: the base of every drawn widget, with its colour, the changed flag its panel reads,
// its pivot and its size relative to its transform's scale.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField]
    private Color mColor = Color.white;

    /// <summary>Set when the widget's look changed; its panel draws it anew and clears the flag.</summary>
    public bool isChanged = true;

    /// <summary>Slots where scripts keep their own state on the widget.</summary>
    public object[] uiTag = new object[2];

    public Pivot pivot = Pivot.Center;

    public Color color
    {
        get { return mColor; }
        set
        {
            mColor = value;
            isChanged = true;
        }
    }

    public float alpha
    {
        get { return mColor.a; }
        set
        {
            mColor.a = value;
            isChanged = true;
        }
    }

    /// <summary>The size before the transform's scale: the scale gives a widget its pixel size.</summary>
    public virtual Vector2 relativeSize
    {
        get { return Vector2.one; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }
}
