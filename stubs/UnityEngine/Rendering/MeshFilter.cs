// Stand-in for Unity's MeshFilter: the game only looks it up to find geometry objects; no mesh data.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
    }
}
