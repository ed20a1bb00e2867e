// Plays the part of a prefab in a scene, which Unity would load: makes a view as an instance of its prefab would be.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Prefab
    {
        private const int MaxDepth = 7;

        /// <summary>
        /// A GameObject carrying a new <typeparamref name="T"/>, filled as Unity fills a prefab's serialized fields
        /// (public, or private with [SerializeField]) before Awake: each null Component or GameObject field gets a
        /// child GameObject, named after the field's path, carrying that component; each null [Serializable] class
        /// field gets an instance, filled the same way. Arrays stay as <paramref name="setup"/> sets them; their null
        /// entries are filled as fields are. <paramref name="dress"/> gets each child made, for what the prefab's
        /// author puts on it (sprites, clips). Then the object wakes.
        /// </summary>
        public static T Instantiate<T>(Action<T> setup = null, Action<GameObject> dress = null) where T : MonoBehaviour
        {
            return (T)Instantiate(typeof(T), setup == null ? null : (Action<MonoBehaviour>)(view => setup((T)view)), dress);
        }

        /// <summary>The same for a script type known only when it runs, as when a scroller makes a cell of its cell prefab.</summary>
        public static MonoBehaviour Instantiate(Type type, Action<MonoBehaviour> setup = null, Action<GameObject> dress = null)
        {
            var root = new GameObject(type.Name);
            root.SetActive(false);
            var view = (MonoBehaviour)root.AddComponent(type);
            if (setup != null)
            {
                setup(view);
            }
            Fill(view, root.transform, "", dress, 0);
            root.SetActive(true);
            return view;
        }

        private static void Fill(object target, Transform root, string path, Action<GameObject> dress, int depth)
        {
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    object value = field.GetValue(target);
                    if (!field.FieldType.IsArray)
                    {
                        field.SetValue(target, Make(value, field.FieldType, root, path + field.Name, dress, depth));
                    }
                    else if (value != null && !field.FieldType.GetElementType().IsValueType)
                    {
                        var array = (Array)value;
                        for (int i = 0; i < array.Length; i++)
                        {
                            array.SetValue(Make(array.GetValue(i), field.FieldType.GetElementType(), root, path + field.Name + "[" + i + "]", dress, depth), i);
                        }
                    }
                }
            }
        }

        private static object Make(object value, Type type, Transform root, string name, Action<GameObject> dress, int depth)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (value != null)
                {
                    return value;
                }
                var child = new GameObject(name);
                child.transform.SetParent(root);
                object made = type == typeof(GameObject) ? child : type == typeof(Transform) ? child.transform : (object)child.AddComponent(type);
                if (dress != null)
                {
                    dress(child);
                }
                return made;
            }
            bool serializable = type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;
            if (!serializable || depth >= MaxDepth)
            {
                return value;
            }
            if (value == null)
            {
                value = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
            }
            Fill(value, root, name + ".", dress, depth + 1);
            return value;
        }
    }
}
