// Stand-in for Unity's HumanBodyBones: the humanoid bone ids the game and the host name, with Unity's numbers.
namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips = 0,
        LeftFoot = 5,
        RightFoot = 6,
        Spine = 7,
        Neck = 9,
        LeftUpperArm = 13,
        RightUpperArm = 14,
        LeftHand = 17,
        RightHand = 18
    }
}
