using System.Collections.Generic;
using RuntimeSettings;
using UnityEngine;

namespace Skins
{
    /// <summary>
    /// The skins of the skin settings asset, in their listed order.
    /// </summary>
    public static class SkinLookup
    {
        public static List<Skin> AllSkins => Settings.SkinSettings.Skins;

        /// <summary>Every listed skin, the randomizer included.</summary>
        public static int TotalAvailableSkins => AllSkins.Count;

        public static Skin GetSkinById(string id)
        {
            return AllSkins.Find(skin => skin.Id == id);
        }

        /// <summary>A random skin other than the randomizer.</summary>
        public static Skin GetRandomSkin()
        {
            var skins = AllSkins.FindAll(skin => !skin.IsRandomizerSkin);
            return skins[Random.Range(0, skins.Count)];
        }
    }
}
