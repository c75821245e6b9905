// A plain stand-in for the Unity engine, written from this project's calls: no rendering, scenes or physics world.
namespace UnityEngine
{
    public class Object
    {
        private static int lastInstanceID;
        private int instanceID = ++lastInstanceID;
        private bool destroyed;

        public string name { get; set; }

        public int GetInstanceID()
        {
            return instanceID;
        }

        /// <summary>A copy of the object with its components and children, standing at position.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = original.Copy();
            copy.transform.position = position;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
        }

        internal T CloneObject<T>() where T : Object
        {
            var copy = (T)MemberwiseClone();
            copy.instanceID = ++lastInstanceID;
            return copy;
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        // As in Unity, a destroyed object compares equal to null while the reference is still set.
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj && this == obj;
        }

        public override int GetHashCode()
        {
            return instanceID;
        }
    }
}
