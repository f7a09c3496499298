namespace UI
{
    /// <summary>
    /// What a NotificationController's badge follows.
    /// </summary>
    public enum NotificationType
    {
        Ability,
        Gift,
        Skins,
        Shop,
        MiniGame
    }
}
