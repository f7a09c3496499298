namespace ColorTower
{
    /// <summary>
    /// Animation a TutorialHand loops: a tap pulse or a swipe to the left.
    /// </summary>
    public enum TutorialHandMode
    {
        TAP,
        SWIPE_LEFT
    }
}
