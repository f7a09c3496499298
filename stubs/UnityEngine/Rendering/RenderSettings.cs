// Stand-in for Unity's RenderSettings: the scene's fog settings, kept; nothing is rendered. They go
// back to Unity's defaults when the engine is reset.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }

        static RenderSettings()
        {
            SetDefaults();
            Engine.Reset += SetDefaults;
        }

        private static void SetDefaults()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
        }
    }
}
