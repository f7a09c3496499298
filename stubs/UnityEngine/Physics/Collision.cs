// Stand-in for Unity's Collision and ContactPoint: what OnCollisionEnter/Stay/Exit receive about
// the other collider, with one contact at the middle of the overlap.
namespace UnityEngine
{
    public class Collision
    {
        internal Collision(Collider other, Rigidbody otherBody, ContactPoint? contact)
        {
            collider = other;
            rigidbody = otherBody;
            contacts = contact.HasValue ? new[] { contact.Value } : new ContactPoint[0];
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public ContactPoint[] contacts { get; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        // Points from the other collider towards the one receiving the message.
        public Vector3 normal { get; }
    }
}
