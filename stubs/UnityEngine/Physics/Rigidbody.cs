// Stand-in for Unity's Rigidbody: a body that Physics.Simulate moves by gravity and velocity
// unless it is kinematic. Its position is its transform's world position; no rotation is simulated.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        private void OnEnable() => Physics.Enlist(Physics.Bodies, this, true);

        private void OnDisable() => Physics.Enlist(Physics.Bodies, this, false);
    }

    public enum CollisionDetectionMode
    {
        Continuous = 1
    }
}
