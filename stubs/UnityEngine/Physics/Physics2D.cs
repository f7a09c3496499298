// Stand-in for Unity's 2D physics, plain: each Physics.Simulate step moves dynamic Rigidbody2Ds by
// gravity and velocity and stops them at solid 2D boxes (rotation ignored). No messages, friction
// or rotation.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        private static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);

        internal static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();

        static Physics2D()
        {
            Engine.Reset += () =>
            {
                Bodies.Clear();
                Colliders.Clear();
                gravity = DefaultGravity;
            };
        }

        public static Vector2 gravity { get; set; } = DefaultGravity;

        internal static void Step(float step)
        {
            foreach (var body in Bodies.ToArray())
            {
                if (IsDynamic(body))
                {
                    body.velocity += gravity * (body.gravityScale * step);
                    body.position += body.velocity * step;
                }
            }

            var moving = new List<Physics.Shape>();
            var solid = new List<Physics.Shape>();
            foreach (var c in Colliders.ToArray())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy || c.isTrigger)
                {
                    continue;
                }
                var body = c.attachedRigidbody;
                (body != null && IsDynamic(body) ? moving : solid).Add(new Physics.Shape(c, body));
            }
            for (int i = 0; i < moving.Count; i++)
            {
                // Dynamic against static and kinematic boxes, then dynamic pairs once.
                foreach (var other in solid)
                {
                    Collide(moving[i], other, false);
                }
                for (int j = i + 1; j < moving.Count; j++)
                {
                    Collide(moving[i], moving[j], true);
                }
            }
        }

        private static void Collide(Physics.Shape a, Physics.Shape b, bool bothDynamic)
        {
            if (!ReferenceEquals(a.Body2D, b.Body2D) && Physics.Overlaps(a, b, 2))
            {
                Physics.Separate(a, b, 2, true, bothDynamic);
            }
        }

        private static bool IsDynamic(Rigidbody2D body) => !body.isKinematic && body.simulated && body.gameObject.activeInHierarchy;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;

        // The transform's world x and y; setting it keeps z.
        public Vector2 position
        {
            get => transform.position;
            // The transform moves at once here, whereas in Unity the transform follows a set
            // position only after the next physics step.
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // A sleeping body is at rest (as in Box2D, its velocity is cleared).
        public void Sleep() => velocity = Vector2.zero;

        private void OnEnable() => Physics.Enlist(Physics2D.Bodies, this, true);

        private void OnDisable() => Physics.Enlist(Physics2D.Bodies, this, false);
    }

    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => Collider.Attached<Rigidbody2D>(transform);

        // Flat: z is the transform's.
        public Bounds bounds => Collider.Box(transform, offset, LocalSize);

        internal virtual Vector2 LocalSize => Vector2.one;

        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            // Tests the bounds box without rotation, whereas Unity tests the collider's own shape
            // as it is rotated.
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        private void OnEnable() => Physics.Enlist(Physics2D.Colliders, this, true);

        private void OnDisable() => Physics.Enlist(Physics2D.Colliders, this, false);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize => size;
    }
}
