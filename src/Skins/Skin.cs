using RuntimeSettings;
using UnityEngine;

namespace Skins
{
    /// <summary>
    /// A skin, listed in the skin settings. Its unlock value and type are read through those
    /// settings (so remote config can change them), except for the randomizer, which has no
    /// entries there. Icon and preview are art loaded by their Resources paths; the randomizer
    /// has no preview.
    /// </summary>
    public class Skin : ScriptableObject
    {
        [SerializeField] private string _id;
        [SerializeField] private string _skinName;
        [SerializeField] private string _iconPath;
        [SerializeField] private string _previewPath;
        [SerializeField] private bool _isRandomizerSkin;
        [SerializeField] private bool _availableFromStart;
        [SerializeField] private long _localValueToUnlock;
        [SerializeField] private SkinUnlockType _localUnlockType;

        public string Id => _id;
        public string SkinName => _skinName;
        public bool IsRandomizerSkin => _isRandomizerSkin;
        public bool AvailableFromStart => _availableFromStart;
        public long LocalValueToUnlock => _localValueToUnlock;
        public SkinUnlockType LocalUnlockType => _localUnlockType;

        public Sprite UnlockedIcon => Resources.Load<Sprite>(_iconPath);
        public GameObject PreviewPrefab => _previewPath == null ? null : Resources.Load<GameObject>(_previewPath);

        /// <summary>Distance in meters or price in gems, as UnlockType says.</summary>
        public long ValueToUnlock =>
            _isRandomizerSkin ? _localValueToUnlock : Settings.SkinSettings.GetSkinValue(this);

        public SkinUnlockType UnlockType =>
            _isRandomizerSkin ? _localUnlockType : Settings.SkinSettings.GetSkinUnlockType(this);
    }
}
