// Stand-in for the Ext framework's vector helpers.
using UnityEngine;

namespace Ext.Unity3D
{
    public static class VectorExtension
    {
        public static Vector2 xy(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }
}
