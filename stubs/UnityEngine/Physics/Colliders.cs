// Stand-in for Unity's 3D colliders: each is a box in its transform's space (position and lossy
// scale; rotation ignored) that Physics.Simulate tests for overlaps. Capsules and meshes use their
// box bounds; a MeshCollider is a unit box scaled by its transform.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The nearest Rigidbody up the parent chain, the collider's own object included.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                var t = transform;
                var scale = t.lossyScale;
                var size = Vector3.Scale(LocalSize, scale);
                return new Bounds(t.position + Vector3.Scale(LocalCenter, scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;

        private void OnEnable()
        {
            if (!Physics.Colliders.Contains(this))
            {
                Physics.Colliders.Add(this);
            }
        }

        private void OnDisable() => Physics.Colliders.Remove(this);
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
