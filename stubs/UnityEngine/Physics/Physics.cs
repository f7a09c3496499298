// Stand-in for Unity's 3D physics engine, plain: Simulate moves non-kinematic bodies by gravity and
// velocity, finds overlapping collider boxes (rotation ignored), stops dynamic bodies at solid
// colliders and sends the collision and trigger messages. No rotation, friction or joints.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        private static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        private static readonly HashSet<Pair> Ignored = new HashSet<Pair>();
        private static Dictionary<Pair, Contact> _contacts = new Dictionary<Pair, Contact>();

        static Physics()
        {
            Engine.Reset += () =>
            {
                Bodies.Clear();
                Colliders.Clear();
                Ignored.Clear();
                _contacts.Clear();
                gravity = DefaultGravity;
            };
        }

        public static Vector3 gravity { get; set; } = DefaultGravity;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
            {
                Ignored.Add(new Pair(collider1, collider2));
            }
            else
            {
                Ignored.Remove(new Pair(collider1, collider2));
            }
        }

        // One physics step: 2D world, then bodies, then contacts and their messages.
        public static void Simulate(float step)
        {
            // The 2D world is stepped inside this call, unlike Unity, where Physics.Simulate
            // advances only the 3D scene and the 2D world needs its own Physics2D.Simulate call.
            Physics2D.Step(step);
            foreach (var body in Bodies.ToArray())
            {
                if (!IsDynamic(body))
                {
                    continue;
                }
                var v = body.velocity;
                if (body.useGravity)
                {
                    v += gravity * step;
                }
                v *= Math.Max(0f, 1f - body.drag * step);
                body.velocity = v;
                MoveBody(body, v * step);
            }

            var shapes = new List<Shape>();
            foreach (var c in Colliders.ToArray())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy)
                {
                    shapes.Add(new Shape(c, c.attachedRigidbody));
                }
            }

            var current = new Dictionary<Pair, Contact>();
            var events = new List<(Contact contact, bool first)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                var a = shapes[i];
                if (a.Body == null)
                {
                    continue;
                }
                for (int j = 0; j < shapes.Count; j++)
                {
                    var b = shapes[j];
                    if (j == i || (b.Body != null && j < i) || ReferenceEquals(a.Body, b.Body) || !Overlaps(a, b, 3))
                    {
                        continue;
                    }
                    var key = new Pair(a.Collider, b.Collider);
                    bool trigger = a.Trigger || b.Trigger;
                    // Layers are not consulted anywhere in this pairing, whereas Unity also drops
                    // pairs whose layers are set to ignore each other in the layer collision
                    // matrix.
                    bool dynA = IsDynamic(a.Body), dynB = b.Body != null && IsDynamic(b.Body);
                    // Unity reports no collision between kinematic or static colliders.
                    if (Ignored.Contains(key) || (!trigger && !dynA && !dynB))
                    {
                        continue;
                    }
                    var contact = new Contact { A = a.Collider, B = b.Collider, BodyA = a.Body, BodyB = b.Body, Trigger = trigger };
                    contact.Point = (Vector3.Max(a.Min, b.Min) + Vector3.Min(a.Max, b.Max)) * 0.5f;
                    Separate(a, b, 3, dynA, dynB);
                    current[key] = contact;
                    events.Add((contact, !_contacts.ContainsKey(key)));
                }
            }

            // A pair that stops touching just drops out of the contacts, and no OnCollisionExit or
            // OnTriggerExit message is sent, unlike Unity, which reports the end of each contact.
            _contacts = current;

            foreach (var (c, first) in events)
            {
                if (c.Trigger)
                {
                    string name = first ? "OnTriggerEnter" : "OnTriggerStay";
                    Send(c.A, c.BodyA, name, c.B);
                    Send(c.B, c.BodyB, name, c.A);
                }
                else
                {
                    string name = first ? "OnCollisionEnter" : "OnCollisionStay";
                    Send(c.A, c.BodyA, name, new Collision(c.B, new ContactPoint(c.Point)));
                    Send(c.B, c.BodyB, name, new Collision(c.A, new ContactPoint(c.Point)));
                }
            }
        }

        // True while a collider of a body under root touches a solid collider of something else.
        internal static bool TouchesSolid(Transform root)
        {
            foreach (var c in _contacts.Values)
            {
                if (!c.Trigger && IsUnder(c.BodyA, root) != IsUnder(c.BodyB, root))
                {
                    return true;
                }
            }
            return false;
        }

        // Enabled bodies and colliders (3D and 2D) are in their world's list, in the order they were enabled.
        internal static void Enlist<T>(List<T> list, T item, bool enabled)
        {
            if (!enabled)
            {
                list.Remove(item);
            }
            else if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        internal static bool IsDynamic(Rigidbody body) => !body.isKinematic && body.gameObject.activeInHierarchy;

        // Moves a body's transform; dynamic bodies below it keep their own world position.
        private static void MoveBody(Rigidbody body, Vector3 delta)
        {
            var inner = body.GetComponentsInChildren<Rigidbody>();
            var keep = new Vector3[inner.Length];
            for (int i = 0; i < inner.Length; i++)
            {
                keep[i] = inner[i].transform.position;
            }
            body.transform.position += delta;
            for (int i = 0; i < inner.Length; i++)
            {
                if (!ReferenceEquals(inner[i], body) && IsDynamic(inner[i]))
                {
                    inner[i].transform.position = keep[i];
                }
            }
        }

        internal static void Separate(Shape a, Shape b, int axes, bool dynA, bool dynB)
        {
            if (a.Trigger || b.Trigger)
            {
                return;
            }
            // Axis of least overlap; normal points from b towards a.
            int axis = 0;
            float depth = float.MaxValue;
            for (int k = 0; k < axes; k++)
            {
                float o = Math.Min(a.Max[k], b.Max[k]) - Math.Max(a.Min[k], b.Min[k]);
                if (o < depth)
                {
                    depth = o;
                    axis = k;
                }
            }
            var normal = Vector3.zero;
            normal[axis] = a.Min[axis] + a.Max[axis] < b.Min[axis] + b.Max[axis] ? -1f : 1f;
            float share = dynA && dynB ? 0.5f : 1f;
            if (dynA)
            {
                a.Push(normal * (depth * share), axis);
            }
            if (dynB)
            {
                b.Push(normal * (-depth * share), axis);
            }
        }

        internal static bool Overlaps(Shape a, Shape b, int axes)
        {
            for (int k = 0; k < axes; k++)
            {
                if (a.Min[k] > b.Max[k] || b.Min[k] > a.Max[k])
                {
                    return false;
                }
            }
            return true;
        }

        // Sends to the collider's object and, when different, to its body's object (Unity's rule).
        private static void Send(Collider self, Rigidbody body, string message, object arg)
        {
            if (self == null)
            {
                return;
            }
            var go = self.gameObject;
            if (go.activeInHierarchy)
            {
                go.SendMessage(message, arg);
            }
            if (body != null && !ReferenceEquals(body.gameObject, go) && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessage(message, arg);
            }
        }

        private static bool IsUnder(Rigidbody body, Transform root)
        {
            for (var t = body == null ? null : body.transform; t != null; t = t.parent)
            {
                if (ReferenceEquals(t, root))
                {
                    return true;
                }
            }
            return false;
        }

        // A collider's world box for one step; Push moves its body (3D or 2D) and the box with it.
        internal sealed class Shape
        {
            public readonly Collider Collider;
            public readonly bool Trigger;
            public readonly Rigidbody Body;
            public readonly Rigidbody2D Body2D;
            public Vector3 Min, Max;

            public Shape(Collider collider, Rigidbody body)
            {
                Collider = collider;
                Body = body;
                Trigger = collider.isTrigger;
                var bounds = collider.bounds;
                Min = bounds.min;
                Max = bounds.max;
            }

            public Shape(Collider2D collider, Rigidbody2D body)
            {
                Body2D = body;
                Trigger = collider.isTrigger;
                var bounds = collider.bounds;
                Min = bounds.min;
                Max = bounds.max;
            }

            public void Push(Vector3 delta, int axis)
            {
                Min += delta;
                Max += delta;
                if (Body != null)
                {
                    MoveBody(Body, delta);
                    var v = Body.velocity;
                    if (v[axis] * delta[axis] < 0f)
                    {
                        v[axis] = 0f;
                        Body.velocity = v;
                    }
                }
                else
                {
                    Body2D.position += (Vector2)delta;
                    var v = Body2D.velocity;
                    if (v[axis] * delta[axis] < 0f)
                    {
                        v[axis] = 0f;
                        Body2D.velocity = v;
                    }
                }
            }
        }

        private sealed class Contact
        {
            public Collider A, B;
            public Rigidbody BodyA, BodyB;
            public bool Trigger;
            public Vector3 Point;
        }

        // An unordered pair of colliders, compared by reference.
        private readonly struct Pair : IEquatable<Pair>
        {
            private readonly object _a, _b;

            public Pair(object a, object b)
            {
                _a = a;
                _b = b;
            }

            public bool Equals(Pair o) => (ReferenceEquals(_a, o._a) && ReferenceEquals(_b, o._b)) || (ReferenceEquals(_a, o._b) && ReferenceEquals(_b, o._a));
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(_a) ^ RuntimeHelpers.GetHashCode(_b);
        }
    }
}
