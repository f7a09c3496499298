/*
 * Counts reward-popup resets as throws and, once a remote-configured threshold is reached while a
 * rewarded video is available, picks a random ability as a free upgrade offer that stays up for a
 * configured number of further resets. The counters and GeneratedReward are static, so the static
 * RedeemAbility can apply the offered upgrade and clear it. Separately, the GetFreeGift signal
 * hands out a random free gift whose amount grows with the player's total upgrade levels. Start
 * caches the settings and the gift list before either subscription is made, so both handlers can
 * rely on them.
 */
using System;
using UnityEngine;
using RuntimeSettings;
using SignalsFramework;
using UI;
using UniRx;
using Gifts;
using PlayerControl;
using SpilGames.Unity.Base.Implementations.Tracking;

namespace Abilities
{
    public class FreeAbilityGenerator : MonoBehaviour
    {
        [SerializeField] private AbilitySettings _allAbilities;
        [SerializeField] private FreeGiftList _freeGiftList;

        /// <summary>
        /// Static, so these counts outlive any single instance of this component.
        /// </summary>
        private static int _totalThrows;
        private static int _throwsLeft;
        public static AbilityData GeneratedReward { get; private set; }

        private RuntimeSettings.SettingsTypes.MonetizationSettings _monetizationSettings;
        private RuntimeSettings.SettingsTypes.GameSettings _gameSettings;
        public static readonly Signal GetFreeGift = new Signal();

        private void Start()
        {
            _monetizationSettings = Settings.MonetizationSettings;
            _gameSettings = Settings.GameSettings;

            _freeGiftList.CacheGifts();

            //при сбросе попапа с подарком (по любому сценарию - показ попапа, попытка показать и тд) увеличиваем счетчик выстрелов
            RewardPopup.Reset.Subscribe(x => DoGenerationLogic()).AddTo(this);

            //при просмотре рекламы - выдача случайного подарка
            GetFreeGift.Subscribe(x => OnRewardedVideoWatched()).AddTo(this);
        }


        private void DoGenerationLogic()
        {
            // With no video available, neither the throw count nor the offer countdown moves.
            if (!Admob.AdmobManager.IsVideoAvailable) return;
            // While an offer is active, each reset only counts it down, and no new throws
            // accumulate until it expires.
            if (GeneratedReward != null)
            {
                _throwsLeft--;
                if (_throwsLeft <= 0)
                {
                    GeneratedReward = null;
                    BottomPanel.ActiveTab.UpdateInfo(true);
                }
                return;
            }

            _totalThrows++;
            // Example: with freeAbilityAfterThrow = 3, the third counted reset creates an offer
            // lasting freeAbilityThrowDuration resets and starts the throw count again from 0.
            if (_totalThrows >= _monetizationSettings.GetInt("freeAbilityAfterThrow")) //если обновилась способность то запускам обратный счетчик уже рекламных показов
            {
                GeneratedReward = _allAbilities.GetRandomAbility(); //генерация способности
                _throwsLeft = _monetizationSettings.GetInt("freeAbilityThrowDuration");
                _totalThrows = 0;
                BottomPanel.ActiveTab.UpdateInfo(true);
            }
        }

        //метод обновления способности
        public static void RedeemAbility()
        {
            // Without a pending offer there is nothing to upgrade, tracking is skipped and the
            // panel is not refreshed.
            if (GeneratedReward == null) return;
            PlayerProfile.UpgradeAbility(GeneratedReward.Id);
            SpilTracking
                .CustomEvent("freeAbilityUpgrade")
                .Track();

            GeneratedReward = null;

            BottomPanel.ActiveTab.UpdateInfo(forceAction:false);
        }

        private void OnRewardedVideoWatched() //выдача подарка при подтверждении просмотра видео
        {
            var freeGift = _freeGiftList.GetRandomizedFreeGift();
            var rewardType = freeGift.RewardType;
            var value = freeGift.Reward;
            var level =  PlayerProfile.TotalUpgradeLevels;
            // Integer division gives the number of whole growth steps; for example, 25 levels with
            // a per-level setting of 10 gives 2 steps.
            var levelIncrease = level / _gameSettings.GetInt("freeGiftSoftCurrencyIncreasePerLevel");
            switch (rewardType)
            {
                case RewardType.SoftCurrency:
                    var multIncrease = _gameSettings.GetInt("freeGiftSoftCurrencyMultiplierIncrease");
                    // Soft currency is multiplied once per step: a base of 100 with a multiplier
                    // of 2 and 2 steps gives 400.
                    for (int i = 0; i < levelIncrease; i++)
                    {
                        value *= multIncrease;
                    }
                    break;
                case RewardType.HardCurrency:
                    var hardIncrease = _gameSettings.GetInt("freeGiftHardCurrencyIncrease");
                    // Hard currency grows linearly: a base of 5 with an increase of 3 and 2 steps
                    // gives 11. Other reward types keep their base value.
                    for (int i = 0; i < levelIncrease; i++)
                    {
                        value += hardIncrease;
                    }
                    break;
            }
            // Hides the first ability button and refreshes the default tab before the reward is
            // announced.
            GUIManager.Instance.BrandingScreen.BottomPanel.AbilityButtonList[0].Hide();
            GUIManager.Instance.BrandingScreen.BottomPanel.UpdateInfoForDefaultTab();
            
            //добавляем награду на сцене
            PlayerProfile.IncreaseChestOpened();
            // The bool flag tells listeners whether the amount is soft currency; the value already
            // includes the level growth.
            GUIManager.GiftRewardAvailable.Fire(new GiftReward(freeGift.RewardType == RewardType.SoftCurrency, value));
            PlayerProfile.ChestCollected.Fire(false);
        }
    }
}
