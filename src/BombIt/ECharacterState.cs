namespace BombIt
{
    /// <summary>
    /// The character's run states, in the order a run passes through them. None is the state
    /// before Awake; Complete closes a run once its reward is collected.
    /// </summary>
    public enum ECharacterState
    {
        None,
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
