// Stand-in for the Unity engine (UnityEngine): Rigidbody, colliders, collisions and physics queries (no simulation: nothing is ever hit). Not the real engine; it lets the game's code run.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0
    }

    // Keeps its velocity; each fixed step a non-kinematic body moves by velocity (no gravity, no collisions).
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 position { get { return transform.position; } }

        // A force on a body of unit mass over one fixed step (no torque is simulated).
        public void AddForce(Vector3 force)
        {
            if (!isKinematic) velocity += force * Time.fixedDeltaTime;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force); }

        // One fixed step: drift by velocity, damped by drag.
        internal void Step(float dt)
        {
            if (isKinematic) return;
            if (drag > 0f) velocity *= System.Math.Max(0f, 1f - drag * dt);
            if (velocity != Vector3.zero) transform.position += velocity * dt;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    // Built by the host when it reports a collision.
    public class Collision
    {
        public Collision(Collider collider, Vector3 impulse, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.impulse = impulse;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        public Collider collider { get; }
        public Vector3 impulse { get; }
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit
    {
        public float distance { get; }
        public Collider collider { get; }
    }

    // Nothing is simulated, so queries never hit anything.
    public static class Physics
    {
        public static float bounceThreshold { get; set; } = 2f;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }
}
