// A plain stand-in for the Unity engine, written from this project's calls: no rendering, scenes or physics world.
namespace UnityEngine
{
    /// <summary>No physics world: each AddForce, called once a physics step, takes that step on its own.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float drag;

        public void AddForce(Vector2 force)
        {
            velocity = velocity + force * (Time.deltaTime / mass);
            velocity = velocity * System.Math.Max(0, 1 - drag * Time.deltaTime);
            transform.position = transform.position + (Vector3)(velocity * Time.deltaTime);
        }
    }
}
