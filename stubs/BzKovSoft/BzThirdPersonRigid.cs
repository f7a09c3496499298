// Stand-in for the ragdoll asset's rigidbody third-person controller: only its ground flag.
using UnityEngine;

namespace BzKovSoft.RagdollTemplate.Scripts.Charachter
{
    public class BzThirdPersonRigid : MonoBehaviour
    {
        // True while a body of this character touches a solid collider that is not its own.
        public bool onGround => UnityEngine.Physics.TouchesSolid(transform);
    }
}
