/*
 * Empty marker component. A dropped bomb explodes on touching it, but the object stays visible.
 */
using UnityEngine;

namespace BombIt
{
    public class Indestructable : MonoBehaviour
    {

    }
}
