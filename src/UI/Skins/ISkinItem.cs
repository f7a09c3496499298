using Skins;

namespace UI.Skins
{
    /// <summary>
    /// A tile of the skins screen, as SkinsScreen selects, buys and deselects it.
    /// </summary>
    public interface ISkinItem
    {
        Skin Skin { get; }
        bool HasSkinUnlocked { get; }
        void ToggleSelectedState();
        void Deselect();
        void NotEnoughHardCurrency();
    }
}
