// A plain stand-in for the Unity engine, written from this project's calls: no rendering, scenes or physics world.
namespace UnityEngine
{
    public class Collider2D : Component
    {
        public bool isTrigger;
    }
}
