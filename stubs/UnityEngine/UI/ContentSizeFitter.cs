// Stand-in for UnityEngine.UI's ContentSizeFitter: sizes its rectangle to the preferred size of the text on its object.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : MonoBehaviour
    {
        public void SetLayoutHorizontal()
        {
            var rt = (RectTransform)transform;
            rt.sizeDelta = new Vector2(GetComponent<Text>().preferredWidth, rt.sizeDelta.y);
        }

        public void SetLayoutVertical()
        {
            var rt = (RectTransform)transform;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, GetComponent<Text>().preferredHeight);
        }
    }
}
