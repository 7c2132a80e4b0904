// A stand-in for the Unity engine, not the engine: plain physics bodies and boxes, the camera, and renderer, particle,
// sound and UI parts that only hold what is set (nothing is drawn or heard).
namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        internal Vector3 angularVelocity, last;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
        /// <summary>
        /// Torque is divided by mass here; Unity divides angular acceleration by the body's inertia
        /// tensor.
        /// </summary>
        public void AddTorque(Vector3 torque) => angularVelocity += torque * (Time.deltaTime / mass);
    }

    // A box of the given size at its object's world position.
    public class Collider : Component
    {
        public Vector3 size = new(1, 1, 1);
        public bool isTrigger;
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        internal Collision(GameObject other) => gameObject = other;
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Camera : Component
    {
        public Color backgroundColor;
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Material : Object { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float spatialBlend;
        public void Play() => Debug.Log("AudioSource plays " + clip?.name);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
