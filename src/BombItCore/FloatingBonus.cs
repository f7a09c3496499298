/*
 * Pooled pickup that, on commission, asks FloatingBonusSpawner for a weighted random type. Only
 * Hard, or Chest while the profile has no chest collected, stays and shows its visual. Any other
 * pick sends it straight back to the pool. A trigger contact pays out by type and returns it to
 * the pool. A RewardPopup.Reset also returns it, so no bonuses outlive a run.
 */
using System;
using System.Collections.Generic;
using BombIt;
using Pooling;
using UniRx;
using UnityEngine;

namespace BombItCore
{
    public class FloatingBonus : MonoBehaviour, IGenericPoolElement
    {
        [SerializeField]
        private List<GameObject> visualisations;

        private EBonusType _type;

        public int PoolRef { get; set; }

        public bool IsAvailable { get; }

        void Awake()
        {
            // AddTo ends this subscription when the object is destroyed. Being pooled and
            // deactivated does not end it.
            UI.RewardPopup.Reset.Subscribe(x => Decommission()).AddTo(this);
        }

        private void RandomizeBonus()
        {
            var bonus = FloatingBonusSpawner.PickRandomizedBonus();
            switch (bonus)
            {
                case EBonusType.Hard:
                    _type = bonus;
                    Visualize();
                    break;
                // The guard makes an already collected Chest fall through to the default case, so
                // the pickup is returned at once.
                case EBonusType.Chest when !PlayerControl.PlayerProfile.IsChestCollected:
                    _type = bonus;
                    Visualize();
                    break;
                default:
                    Decommission();
                    break;
            }
        }
        private void Visualize()
        {
            foreach (var visualisation in visualisations)
            {
                visualisation.SetActive(false);
            }
            // The list is indexed by the enum's integer value, so its order must follow
            // EBonusType. It needs an entry at each index a kept type can have.
            visualisations[(int) _type].SetActive(true);
        }
        /// <summary>
        /// The first trigger contact collects the bonus; a type other than Hard or Chest just
        /// decommissions it. Later contacts of the same step find it already pooled.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            // Guards against contacts that arrive after the bonus was already deactivated.
            if (!gameObject.activeSelf) return;
            switch (_type)
            {
                case EBonusType.Hard:
                    PlayerControl.PlayerProfile.AddHardCurrency(GameConstants.HardCurrencyBonus);
                    SFX.CollectHardCurrency();
                    Pooling.PoolingExt.AutoPool<ParticleObject>(EffectrsRefference.Instance.CollectHard, this.transform.position);
                    break;
                case EBonusType.Chest:
                    PlayerControl.PlayerProfile.ChestCollected.Fire(true);
                    SFX.CollectChest();
                    Pooling.PoolingExt.AutoPool<ParticleObject>(EffectrsRefference.Instance.CollectChest, this.transform.position);
                    break;
            }
            this.Decommission();
        }

        public void Commission()
        {
            gameObject.SetActive(true);
            RandomizeBonus();
        }
        public void Decommission()
        {
            gameObject.SetActive(false);
            this.ReturnToPool();
        }

        Transform IGenericPoolElement.transform => this.transform;
    }

}
