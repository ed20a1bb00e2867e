// Stand-in for the Ext framework's Transform helpers for UI elements.
using UnityEngine;

namespace Ext.Unity3D.UI
{
    public static class TransformExtension
    {
        /// <summary>Hides the element by scaling it to nothing; it stays active.</summary>
        public static void HideTransform(this Transform transform)
        {
            transform.localScale = Vector3.zero;
        }

        /// <summary>Shows an element that HideTransform hid, at its normal scale.</summary>
        public static void ShowTransform(this Transform transform)
        {
            transform.localScale = Vector3.one;
        }

        public static void SetLocalPositionX(this Transform transform, float x)
        {
            Vector3 position = transform.localPosition;
            position.x = x;
            transform.localPosition = position;
        }
    }
}
