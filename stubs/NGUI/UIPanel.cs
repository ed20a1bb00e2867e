// Stand-in for NGUI's UIPanel: draws the widgets under it.
public class UIPanel : UnityEngine.MonoBehaviour
{
    /// <summary>Draws every active widget under the panel anew.</summary>
    public void Refresh()
    {
        foreach (var widget in GetComponentsInChildren<UIWidget>())
        {
            widget.isChanged = false;
        }
    }
}
