// Stand-in for Unity's Collision and ContactPoint: what OnCollisionEnter/Stay receive about
// the other collider, with one contact at the middle of the overlap.
namespace UnityEngine
{
    public class Collision
    {
        internal Collision(Collider other, ContactPoint contact)
        {
            collider = other;
            contacts = new[] { contact };
        }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public ContactPoint[] contacts { get; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point)
        {
            this.point = point;
        }

        public Vector3 point { get; }
    }
}
