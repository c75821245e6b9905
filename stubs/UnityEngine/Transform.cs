// A plain stand-in for the Unity engine, written from this project's calls: no rendering, scenes or physics world.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>World positions only: a parent does not move, turn or scale its children.</summary>
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();

        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform Find(string childName)
        {
            return children.FirstOrDefault(child => child.gameObject.name == childName);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }
}
