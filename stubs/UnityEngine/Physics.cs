// Stand-in for Unity's 2D physics and particles, plainly: forces change a body's velocity, and
// contacts and particle hits happen when the host says so (Engine.Touch, Engine.Hit).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A 2D physics body; forces and torques change its velocities over one frame's time
    /// </summary>
    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public float gravityScale = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public Vector2 velocity;
        public float angularVelocity;

        public void AddForce(Vector2 force)
        {
            velocity = velocity + force * (Time.deltaTime / mass);
        }

        public void AddTorque(float torque)
        {
            angularVelocity += torque * Time.deltaTime / mass;
        }
    }

    /// <summary>
    /// A 3D physics body
    /// </summary>
    public class Rigidbody : Component
    {
    }

    public class Collider2D : Component
    {
        public bool isTrigger;

        /// <summary>
        /// The Rigidbody2D on this object or the nearest of its parents
        /// </summary>
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }
    }

    /// <summary>
    /// What OnCollisionEnter2D receives: the other collider and its body's object
    /// </summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
            gameObject = other.attachedRigidbody != null ? other.attachedRigidbody.gameObject : other.gameObject;
        }

        public Collider2D collider { get; }

        public GameObject gameObject { get; }
    }

    public class ParticleSystem : Component
    {
        internal readonly List<Collider2D> hits = new List<Collider2D>();

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public struct ParticleCollisionEvent
    {
        /// <summary>
        /// The collider the particle hit
        /// </summary>
        public Component colliderComponent { get; internal set; }
    }

    public static class ParticlePhysicsExtensions
    {
        /// <summary>
        /// Fills the list with the system's hits on colliders that send their messages to this object
        /// </summary>
        public static int GetCollisionEvents(this ParticleSystem particleSystem, GameObject gameObject, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(particleSystem.hits.Where(c => Engine.Receivers(c).Contains(gameObject)).Select(c => new ParticleCollisionEvent { colliderComponent = c }));
            return collisionEvents.Count;
        }
    }
}
