/*
 * Camera mode settings asset holding a position offset, euler angles, FOV and damping values. It
 * can be blended toward another config and printed as one line of text.
 */
using UnityEngine;

namespace BombIt
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "CameraConfig", menuName = "Camera/Config", order = 1)]
    public class ModeConfig : ScriptableObject
    {
        public Vector3 positionOffset = Vector3.zero;
        public Vector3 euler = Vector3.zero;
        public float dumper = 1;
        public float rotDumper = 1;
        public float fov = 58;
        public float fovDumper = 5;

        /// <summary>
        /// Changes this asset in place toward target and returns itself, so a shared asset keeps the
        /// blended values.
        /// </summary>
        internal ModeConfig Lerp(ModeConfig target, float t)
        {
            // Each call moves every value a fraction t of the way toward the target. For example,
            // fov 58 toward 70 with t 0.5 gives 64, then 67 on a second call.
            positionOffset = Vector3.Lerp(positionOffset, target.positionOffset, t);
            euler = Vector3.Lerp(euler, target.euler, t);
            dumper = Mathf.Lerp(dumper, target.dumper, t);
            rotDumper = Mathf.Lerp(rotDumper, target.rotDumper, t);
            fov = Mathf.Lerp(fov, target.fov, t);
            fovDumper = Mathf.Lerp(fovDumper, target.fovDumper, t);
            return this;
        }

        /// <summary>
        /// The values are space-separated in field order.
        /// </summary>
        public override string ToString()
        {
            return $"{positionOffset} {euler} {dumper} {rotDumper} {fov} {fovDumper}";
        }
    }
}
