/*
 * Writes fog on/off, colour and density into the scene's RenderSettings once at Start. If a camera
 * is assigned, its background is set to the fog colour. Changing these fields after Start has no
 * effect unless ApplySettings runs again.
 */
using UnityEngine;

namespace BombItCore
{
    public class FogControl : MonoBehaviour
    {
        public Color fogColor = Color.gray;
        public float fogDensity = 0.01f;

        public bool fogEnabled = false;

        [SerializeField]
        private Camera _camera = null;

        void Start()
        {
            ApplySettings();
        }

        void ApplySettings()
        {
            RenderSettings.fog = fogEnabled;

            RenderSettings.fogColor = fogColor;
            RenderSettings.fogDensity = fogDensity;

            if (_camera != null)
            {
                _camera.backgroundColor = fogColor;
            }

        }
    }
}
