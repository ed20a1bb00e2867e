// Stand-in for NGUI's UIWidget: the base of every drawn widget, with its colour and the changed flag its panel reads.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField]
    private Color mColor = Color.white;

    /// <summary>Set when the widget's look changed; its panel draws it anew and clears the flag.</summary>
    public bool isChanged = true;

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
}
