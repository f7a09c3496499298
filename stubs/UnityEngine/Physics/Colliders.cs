// Stand-in for Unity's 3D colliders: each is a box in its transform's space (position and lossy
// scale; rotation ignored) that Physics.Simulate tests for overlaps. Capsules and meshes use their
// box bounds; a MeshCollider is a unit box scaled by its transform.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => Attached<Rigidbody>(transform);

        public Bounds bounds => Box(transform, LocalCenter, LocalSize);

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;

        private void OnEnable() => Physics.Enlist(Physics.Colliders, this, true);

        private void OnDisable() => Physics.Enlist(Physics.Colliders, this, false);

        // The nearest body up the parent chain, the collider's own object included (3D and 2D).
        internal static T Attached<T>(Transform t) where T : Component
        {
            for (; t != null; t = t.parent)
            {
                var body = t.GetComponent<T>();
                if (body != null)
                {
                    return body;
                }
            }
            return null;
        }

        // World box from the transform's position and lossy scale (3D and 2D).
        internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
        {
            var scale = t.lossyScale;
            size = Vector3.Scale(size, scale);
            return new Bounds(t.position + Vector3.Scale(center, scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // The axis the capsule lies along: 0 X, 1 Y, 2 Z.
        public int direction { get; set; } = 1;

        internal override Vector3 LocalCenter => center;

        internal override Vector3 LocalSize
        {
            get
            {
                var size = Vector3.one * (2f * radius);
                size[direction] = Mathf.Max(height, 2f * radius);
                return size;
            }
        }
    }

    public class MeshCollider : Collider
    {
    }

    public class PhysicMaterial : Object
    {
    }
}
