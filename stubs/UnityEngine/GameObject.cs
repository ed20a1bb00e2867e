// Stand-in for UnityEngine.GameObject: a named, activatable bag of components with Unity's Awake rule
// (a component is woken when it is added to, or its object becomes, active in the hierarchy), RequireComponent
// and SendMessage. Adding a RectTransform replaces its Transform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();

        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            all.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only Awake runs here when an object becomes active; Unity also calls OnEnable, and
        /// OnDisable on deactivation, and this stub never calls either.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy)
            {
                WakeAll();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            var newTransform = component as Transform;
            if (newTransform != null)
            {
                // A RectTransform takes the place of the plain Transform, as when a uGUI component is added.
                transform.ReplaceWith(newTransform);
                components.Remove(transform);
                transform = newTransform;
            }
            Attach(component);
            if (activeInHierarchy)
            {
                Wake(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object; an exception is logged.</summary>
        public void SendMessage(string methodName)
        {
            // A method name that no script defines is skipped silently here, while Unity's default
            // SendMessage logs an error when no receiver is found.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Invoke(methodName);
            }
        }

        internal IEnumerable<MonoBehaviour> Behaviours
        {
            get { return components.OfType<MonoBehaviour>(); }
        }

        internal override void OnDestroyed()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Transform child in transform.Cast<Transform>().ToArray())
            {
                child.gameObject.OnDestroyed();
            }
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.awoken)
                {
                    behaviour.Invoke("OnDestroy");
                }
            }
            base.OnDestroyed();
            foreach (var component in components)
            {
                component.destroyed = true;
            }
            all.Remove(this);
        }

        internal void Remove(Component component)
        {
            components.Remove(component);
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
        }

        private void WakeAll()
        {
            foreach (var component in components.ToArray())
            {
                Wake(component);
            }
            foreach (Transform child in transform.Cast<Transform>().ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    child.gameObject.WakeAll();
                }
            }
        }

        private static void Wake(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && !behaviour.awoken)
            {
                behaviour.awoken = true;
                behaviour.Invoke("Awake");
            }
        }
    }
}
