// Stand-in for Unity's AudioSource: the type only (the game checks enabled); no audio is played.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
    }
}
