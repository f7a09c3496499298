/*
 * Keeps a serialized list of abilities in a settings asset, creatable from the asset menu, and
 * returns one entry chosen uniformly at random.
 */
using System.Collections.Generic;
using RuntimeSettings.RemoteAdapter;
using UnityEngine;

namespace Abilities
{
    [CreateAssetMenu(fileName = "abilityList_", menuName = "Abilities/Ability List")]
    //Класс списка способностей на каждой сцене
    public class AbilitySettings : SettingsRemoteAdapter
    {
        [SerializeField] private List<AbilityData> _abilityList = new List<AbilityData>();

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
        /// - 1.
        /// </summary>
        public AbilityData GetRandomAbility() => _abilityList[Random.Range(0, _abilityList.Count)];
    }
}
