// Stand-in for UnityEngine.Object: the base of every engine object, with Unity's "destroyed equals null" rule.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        internal bool destroyed;

        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            // The object is destroyed at once here, while Unity's Destroy waits until after the
            // current Update loop and only DestroyImmediate acts at once.
            obj.OnDestroyed();
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        /// <summary>The first component of this type on an object active in the hierarchy, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.all.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).FirstOrDefault(found => found != null);
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual void OnDestroyed()
        {
            destroyed = true;
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj ? this == obj : (other == null && !this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format("{0} ({1})", name, GetType().FullName);
        }
    }
}
