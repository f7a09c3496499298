/*
 * Builds a UI image that catches raycasts everywhere except where a child RaycastMask reports a
 * hit, so clicks in those holes go through to what lies beneath. The child masks are collected
 * once in Awake, so masks added later are ignored.
 */
using UnityEngine;
using UnityEngine.UI;


public class ImageForHoleRaycast : Image
{
    private RaycastMask[] _holes;

    protected override void Awake()
    {
        _holes = GetComponentsInChildren<RaycastMask>();
    }

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        if (_holes.Length > 0)
        {
            foreach (var hole in _holes)
            {
                if (hole.IsRaycastLocationValid(screenPoint, eventCamera))
                {
                    return false;
                }
            }
        }

        return base.IsRaycastLocationValid(screenPoint, eventCamera);
    }
}
