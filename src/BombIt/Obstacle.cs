/*
 * Empty marker component. A dropped bomb explodes on touching it, and exploding bombs hide it
 * through WorldTileBlock.
 */
using UnityEngine;

namespace BombIt
{
    public class Obstacle : MonoBehaviour
    {

    }  
}
