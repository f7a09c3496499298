/*
 * Keeps a static table of skins whose unlock type is NotSet, keyed by Id, and unlocks each one in
 * the player profile once the high score reaches its ValueToUnlock. Checks run at Start, on every
 * high-score change, and in a repeating coroutine that also fires HasEnoughCurrencyToUnlock for
 * one affordable hard-currency skin. The table is rebuilt from settings on Awake and whenever a
 * new profile loads, then pruned of skins the profile already owns. Table changes are broadcast
 * through LockedSkinsChanged. Only the first instance survives, and it persists across scene
 * loads.
 */
using System.Collections;
using System.Collections.Generic;
using PlayerControl;
using RuntimeSettings.SettingsTypes;
using SignalsFramework;
using UniRx;
using UnityEngine;
using Utility;


namespace Skins
{
    public class SkinUnlocker : MonoBehaviour
    {
        public static readonly Signal<Skin> HasEnoughCurrencyToUnlock = new Signal<Skin>();
        public static readonly Signal LockedSkinsChanged = new Signal();
        public static readonly Signal<SkinUnlockData> NewSkinUnlockedByScore = new Signal<SkinUnlockData>();

        [SerializeField] private SkinSettings _skinSettings;
        /// <summary>
        /// Set by the first instance to wake; any later instance destroys its own GameObject.
        /// </summary>
        private static SkinUnlocker _instance;
        private GameSettings _gameSettings;
        private readonly HashSet<Skin> _newUnlockedSkins = new HashSet<Skin>();

        /// <summary>
        /// Static, so it outlives instances and scene loads; PushAllToLocked clears and refills it.
        /// </summary>
        private static readonly Dictionary<string, Skin> _lockedSkins = new Dictionary<string, Skin>();

        /// <summary>
        /// Every skin the profile has not unlocked yet, of any unlock type; the locked set above
        /// holds only the skins reached by distance.
        /// </summary>
        public static IEnumerable<Skin> LockedSkins => SkinLookup.AllSkins.FindAll(skin => !PlayerProfile.HasUnlockedSkin(skin.Id));

        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);

            PushAllToLocked();
        }

        private void Start()
        {
            // Must be set before OnProfileReady, because the coroutine it starts reads the check
            // delay before its first yield.
            _gameSettings = RuntimeSettings.Settings.GameSettings;
            if (PlayerProfile.IsReady)
            {
                OnProfileReady();
            }
            else
            {
                PlayerProfile.ProfileReady.Subscribe(_ => { OnProfileReady(); }).AddTo(this);
            }

            DoUnlockCheck(false);
        }

        private void OnProfileReady()
        {
            StartCoroutine(CheckUnlockedStateCoroutine());
            PlayerProfile.NewProfileLoaded.Subscribe(_ => { OnProfileUpdated(); }).AddTo(this);
            PlayerProfile.HighScoreChanged.Subscribe(_ => { DoUnlockCheck(true); }).AddTo(this);
        }

        private void OnProfileUpdated()
        {
            // Rebuild from settings first, since the newly loaded profile may own a different set
            // of skins, then remove the ones it owns.
            PushAllToLocked();

            bool hasChanged = false;
            foreach (var unlockedSkin in PlayerProfile.UnlockedSkins)
            {
                // Profile entries that are not in the table are skipped.
                if (!_lockedSkins.TryGetValue(unlockedSkin, out Skin skin))
                {
                    continue;
                }

                _lockedSkins.Remove(unlockedSkin);
                hasChanged = true;
            }

            if (hasChanged)
                LockedSkinsChanged.Fire();
        }

        private IEnumerator CheckUnlockedStateCoroutine()
        {
            while (this.IsActive())
            {
                DoUnlockCheck(false);
                DoUserCurrencyCheck();

                // Waits SkinUnlockerCheckDelay seconds of scaled frame time, plus one more frame;
                // e.g. a delay of 2 at 60 fps is about 121 frames, and with Time.timeScale at 0
                // the timer does not advance.
                float timer = _gameSettings.SkinUnlockerCheckDelay;
                while (timer > 0f)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                }

                yield return null;
            }
        }

        private void DoUnlockCheck(bool byNewHighScore)
        {
            // Unlocked skins are collected here and removed after the loop, because removing from
            // _lockedSkins while enumerating its Values would throw.
            _newUnlockedSkins.Clear();
            long currentHighScore = PlayerProfile.HighScore;
            foreach (Skin skin in _lockedSkins.Values)
            {
                // Meeting the value counts: a skin needing 500 unlocks at a high score of exactly
                // 500.
                if (skin.ValueToUnlock <= currentHighScore)
                {
                    PlayerProfile.UnlockSkin(skin.Id);
                    _newUnlockedSkins.Add(skin);

                    if (!skin.AvailableFromStart)
                    {
                        // Only checks triggered by a high-score change fire the signal, so startup
                        // and periodic checks unlock silently.
                        if (byNewHighScore)
                        {
                            var data = new SkinUnlockData
                            {
                                SkinId = skin.Id,
                                SyncedFromCloud = false,
                            };
                            NewSkinUnlockedByScore.Fire(data);
                        }
                    }
                }
            }

            bool hasChanged = false;
            foreach (Skin newUnlockedSkin in _newUnlockedSkins)
            {
                string skinId = newUnlockedSkin.Id;
                if (_lockedSkins.ContainsKey(skinId))
                {
                    _lockedSkins.Remove(skinId);
                    hasChanged = true;
                }
            }

            if (hasChanged)
            {
                LockedSkinsChanged.Fire();
            }

            // When the profile has unlocked skins but none assigned, the first unlocked
            // non-randomizer skin in lookup order is assigned, then the search stops.
            if (!PlayerProfile.HasSkinAssigned && PlayerProfile.UnlockedSkinCount > 0)
            {
                // fix user without skin assigned
                foreach (Skin skin in SkinLookup.AllSkins)
                {
                    string skinId = skin.Id;
                    if (skin.IsRandomizerSkin || !PlayerProfile.HasUnlockedSkin(skinId))
                    {
                        continue;
                    }

                    PlayerProfile.ChangeSkinTo(skinId, true);
                    break;
                }
            }
        }

        /// <summary>
        /// Fires for at most one skin per call, the first affordable one in lookup order among all
        /// skins not yet unlocked, since _lockedSkins holds only the distance skins; an exact
        /// balance affords it.
        /// </summary>
        private void DoUserCurrencyCheck()
        {
            foreach (Skin skin in LockedSkins)
            {
                if (skin.UnlockType != SkinUnlockType.HardCurrency)
                {
                    continue;
                }

                if (PlayerProfile.HardCurrency >= skin.ValueToUnlock)
                {
                    HasEnoughCurrencyToUnlock.Fire(skin);
                    return;
                }
            }
        }

        private void PushAllToLocked()
        {
            _lockedSkins.Clear();
            bool hasNewData = false;
            foreach (Skin skin in _skinSettings.Skins)
            {
                // Only NotSet skins enter the table; a repeated Id keeps the first skin seen.
                if (skin.UnlockType == SkinUnlockType.NotSet)
                {
                    if (_lockedSkins.ContainsKey(skin.Id))
                    {
                        continue;
                    }

                    _lockedSkins.Add(skin.Id, skin);
                    hasNewData = true;
                }
            }

            // Fires whenever the rebuilt table is non-empty, even if it matches what was there
            // before.
            if (hasNewData)
            {
                LockedSkinsChanged.Fire();
            }
        }
    }
}
