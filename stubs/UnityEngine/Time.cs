// A plain stand-in for the Unity engine, written from this project's calls: no rendering, scenes or physics world.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The length of the step being run, in seconds; the host sets it.</summary>
        public static float deltaTime = 0.02f;
    }
}
