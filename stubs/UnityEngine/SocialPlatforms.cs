// A plain stand-in for the Unity engine, written from this project's calls: no rendering, scenes or physics world.
// Player.cs names this namespace in a using and calls nothing from it; a namespace reaches another
// assembly only through a type, so it holds one empty internal class.
namespace UnityEngine.SocialPlatforms
{
    internal static class SocialPlatformsNamespace
    {
    }
}
