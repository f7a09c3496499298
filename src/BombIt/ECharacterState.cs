namespace BombIt
{
    /// <summary>
    /// The character's run states, in the order a run passes through them. None is the state
    /// before Awake; WaitingForStart and Complete bracket a run for the pause screen and the tutorial.
    /// </summary>
    public enum ECharacterState
    {
        None,
        WaitingForStart,
        Idle,
        Reskin,
        PreLaunch,
        Launch,
        FlyUp,
        FlyDown,
        Ragdoll,
        Stopped,
        Complete
    }
}
