// Stand-in for UnityEngine.Transform: the parent/child tree and the positions and scale of an object.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // Unity also applies the parents' rotation and scale. Here the world position is only
            // the sum of local positions up the tree.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// Unity's SetParent keeps the world position by default. This stub keeps localPosition
        /// instead, so the world position changes with the new parent.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string childName)
        {
            return children.Find(child => child.gameObject.name == childName);
        }

        /// <summary>Puts <paramref name="other"/> in this transform's place in the tree, with its position, scale and children.</summary>
        internal void ReplaceWith(Transform other)
        {
            other.localPosition = localPosition;
            other.localScale = localScale;
            foreach (var child in children.ToArray())
            {
                child.SetParent(other);
            }
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = other;
                other.parentTransform = parentTransform;
                parentTransform = null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }
}
