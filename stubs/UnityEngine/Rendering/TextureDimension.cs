// Stand-in for Unity's UnityEngine.Rendering namespace: the game imports it (BugReportScreenshotUtil)
// without calling anything in it; this enum of Unity's gives the namespace a member.
namespace UnityEngine.Rendering
{
    public enum TextureDimension
    {
        Tex2D = 2
    }
}
