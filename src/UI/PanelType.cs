namespace UI
{
    /// <summary>
    /// The panels that use an OptimizePanel; only the shop has the VIP and no-ads buttons.
    /// </summary>
    public enum PanelType
    {
        Settings,
        Skins,
        Shop
    }
}
