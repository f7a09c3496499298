/*
 * Spawns floating bonuses on the character's predicted path. The chances are read once into a
 * static sorted list of cumulative weights, shared by every spawner and by FloatingBonus. The
 * spawner waits until the character leaves the None and Reskin states. It then checks every
 * SpawnBonusDelaySeconds and pools a bonus if the character is fast enough, high enough, and the
 * run still has bonuses left. A RewardPopup.Reset refills that count.
 */
using System.Collections;
using System.Collections.Generic;
using BombIt;
using Pooling;
using RuntimeSettings;
using RuntimeSettings.SettingsTypes;
using UniRx;
using UnityEngine;

namespace BombItCore
{
    public class FloatingBonusSpawner : MonoBehaviour
    {
        [SerializeField]
        private GameObject floatingBonusPrefab;

        private int remainingBonuses;

        void Start()
        {
            // The flag is static, so later spawners reuse the existing list. CalculateChances must
            // run before PickRandomizedBonus, which depends on _bonusEnumerator.
            if (!_calculatedChances)
            {
                CalculateChances();
            }
            remainingBonuses = GameConstants.MaxFloatingBonuses;
            // Each run after a reset offers the full number of bonuses again.
            UI.RewardPopup.Reset.Subscribe(x => remainingBonuses = GameConstants.MaxFloatingBonuses).AddTo(this);
            this.StartCoroutine(SpawnFloatingBonuses());
        }

        private void CalculateChances()
        {
            _sum = 0;
            GameSettings gameSettings = Settings.GameSettings;
            float nothingBonusChance = gameSettings.GetFloat("nothingBonusChance");
            CheckSetChance(nothingBonusChance, EBonusType.Nothing);
            float hardBonusChance = gameSettings.GetFloat("hardBonusChance");
            CheckSetChance(hardBonusChance, EBonusType.Hard);
            var chestBonusChance = gameSettings.GetFloat("chestBonusChance");
            CheckSetChance(chestBonusChance, EBonusType.Chest);
            _bonusEnumerator = BonusChances.GetEnumerator();
            _calculatedChances = true;

        }
        /// <summary>
        /// Only positive chances get an entry, and each key is the running total. For example,
        /// Nothing 0.5, Hard 0.3 and Chest 0.2 give keys 0.5, 0.8 and 1.0. A type with chance 0 or
        /// less can never be picked.
        /// </summary>
        private void CheckSetChance(float chance, EBonusType bonusType)
        {
            if (chance > 0)
            {
                _sum += chance;
                BonusChances[_sum] = bonusType;
            }
        }

        static readonly SortedList<float, EBonusType> BonusChances = new SortedList<float, EBonusType>() {};
        static float _sum = 0;
        static IEnumerator<KeyValuePair<float, EBonusType>> _bonusEnumerator = null;
        static bool _calculatedChances = false;

        /// <summary>
        /// The float Random.Range includes both ends. The first key that is at least the roll wins,
        /// so a roll of 0.65 with keys 0.5, 0.8 and 1.0 picks Hard. With an empty list the loop
        /// finds nothing and returns Nothing.
        /// </summary>
        public static EBonusType PickRandomizedBonus()
        {
            _bonusEnumerator.Reset();
            var rnd = Random.Range(0, _sum);
            while (_bonusEnumerator.MoveNext())
            {
                var current = _bonusEnumerator.Current;
                if (rnd <= current.Key)
                {
                    return current.Value;
                }
            }
            return EBonusType.Nothing;
        }

        private IEnumerator SpawnFloatingBonuses()
        {
            Character character = Character.Instance;
            while (character.State == ECharacterState.None || Character.Instance.State == ECharacterState.Reskin)
            {
                yield return null;
            }

            while (true)
            {
                var timer = GameConstants.SpawnBonusDelaySeconds;
                while (timer > 0)
                {
                    // The spawn delay uses Time.deltaTime, while the bomb fuse uses
                    // CustomTime.deltaTime.
                    timer -= Time.deltaTime;
                    yield return null;
                }

                if (character.RBVelocity.magnitude > GameConstants.MinVelocityToSpawnBonus &&
                    character.GetTransform().position.y > GameConstants.MinHightToSpawnBonus &&
                    remainingBonuses > 0)
                {
                    var floatingBonus = floatingBonusPrefab.Pool<FloatingBonus>();
                    floatingBonus.transform.position = CalculateSpawnPosition(GameConstants.MinVelocityToSpawnBonus);
                    remainingBonuses--;
                }
            }
        }
        private Vector3 CalculateSpawnPosition(float distance)
        {
            Character character = Character.Instance;

            var velocity = character.RBVelocity;
            // This is only reached after the speed check has passed, so the magnitude here is
            // above MinVelocityToSpawnBonus and never zero.
            var triggerIn = distance/velocity.magnitude;
            // With distance 10 and speed 20, the time is 0.5 s, so the point is velocity * 0.5
            // plus gravity * 0.125 from the current position.
            return velocity * triggerIn + (Physics.gravity * triggerIn)*triggerIn/2 + character.GetTransform().position + Vector3.up;
        }

        /// <summary>
        /// Draws nine connected segments from the character. Each step i moves by (velocity +
        /// gravity × t) × t, where t = i × 0.125 s.
        /// </summary>
        void OnDrawGizmos()
        {
            var pos = new List<Vector3>();
            pos.Add(Character.Instance.GetTransform().position);
            for (var i = 1; i < 10; i++)
            {
                pos.Add( pos[i-1] + (Character.Instance.RBVelocity + Physics.gravity * (i * 0.5f / 4f)) * (i * 0.5f / 4f) );
            }
            for (var i = 0; i < pos.Count - 1; i++)
            {
                Gizmos.DrawLine(pos[i], pos[i + 1]);
            }
        }
    }
}
