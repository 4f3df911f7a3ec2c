// Stand-in for Unity's UnityEngine.GameObject (the engine is not on these machines): components, active state,
// layer and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        internal bool isPrefab;
        private bool active = true;

        /// <summary>
        /// Any int is kept here, while Unity rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here and by CompareTag below, while Unity rejects a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Runtime.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return active && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here; in Unity, calling a method on a
            // destroyed GameObject throws MissingReferenceException.
            if (active == value || isDestroyed)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            active = value;
            Runtime.ActiveChanged(this, wasActive);
        }

        public bool CompareTag(string tagToCompare)
        {
            return tag == tagToCompare;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var rectTransform = new RectTransform();
                    rectTransform.TakeOver(transform);
                    components[0] = rectTransform;
                    rectTransform.gameObject = this;
                }

                return transform;
            }

            foreach (RequireComponent required in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type requiredType in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (requiredType != null && !requiredType.IsAbstract && GetComponent(requiredType) == null)
                    {
                        AddComponent(requiredType);
                    }
                }
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            Runtime.ComponentAdded(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        internal IEnumerable<Component> LiveComponents()
        {
            return components.Where(c => !c.isDestroyed);
        }

        public T GetComponent<T>()
        {
            return LiveComponents().OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return LiveComponents().FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return LiveComponents().OfType<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(LiveComponents().OfType<T>());
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return Hierarchy(includeInactive).SelectMany(go => go.LiveComponents()).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Hierarchy(includeInactive).SelectMany(go => go.LiveComponents()).OfType<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentsInParent<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (includeInactive || current.gameObject.activeInHierarchy)
                {
                    found.AddRange(current.gameObject.LiveComponents().OfType<T>());
                }
            }

            return found.ToArray();
        }

        /// <summary>This object and its descendants, depth first, skipping inactive ones unless asked.</summary>
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (isDestroyed || !includeInactive && !activeInHierarchy)
            {
                yield break;
            }

            yield return this;
            foreach (Transform child in transform.children.ToArray())
            {
                foreach (GameObject descendant in child.gameObject.Hierarchy(includeInactive))
                {
                    yield return descendant;
                }
            }
        }
    }
}
