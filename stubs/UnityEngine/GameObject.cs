// A plain stand-in for the Unity engine, written from this project's calls: no rendering, scenes or physics world.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        private List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value)
        {
            // Unlike Unity, this only sets the flag: a deactivated object and its children still
            // get every message sent, Update included.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>Calls the method of that name, public or not, on each MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (var behaviour in components.OfType<MonoBehaviour>()) {
                var method = behaviour.GetType().GetMethod(methodName, flags);
                // A receiver missing on every component is skipped silently, where Unity's default
                // logs an error.
                if (method != null) {
                    method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
        }

        internal GameObject Copy()
        {
            var copy = CloneObject<GameObject>();
            copy.components = new List<Component>();
            foreach (var component in components) {
                var componentCopy = component.CloneObject<Component>();
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
            }
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.children = new List<Transform>();
            foreach (var child in transform.children) {
                child.gameObject.Copy().transform.SetParent(copy.transform);
            }
            return copy;
        }
    }
}
