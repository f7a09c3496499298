/*
 * Bridges Unity IAP and the game's signals. Awake keeps the first instance, destroys any later
 * copy and subscribes to purchase and restore requests. Start registers every catalogue product
 * and initialises the store; OnInitialized then stores the controller and extensions in static
 * fields and fires IAPControllerInitComplete. Purchase and restore requests go out only once those
 * fields are set and the device is online. ProcessPurchase turns each paid product into a no-ads
 * status, a subscription or hard currency.
 */
using InternetConnection;
using PlayerControl;
using SignalsFramework;
using UI;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Purchasing
{
    /// <summary>
    /// One persistent instance per run. It initialises the store with the catalogue's products,
    /// sends purchase and restore requests to it, and grants what a paid purchase buys.
    /// </summary>
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        public static readonly Signal<string> PurchaseRequested = new Signal<string>();
        public static readonly Signal RestorePurchase = new Signal();
        public static readonly Signal IAPControllerInitComplete = new Signal();

        private static IAPManager _instance;
        /// <summary>
        /// Static, so the static GetProductMetadata can read them. They stay null until
        /// OnInitialized.
        /// </summary>
        private static IStoreController _controller;
        private static IExtensionProvider _extensions;

        /// <summary>
        /// Null until the store has initialised, or for an id the store does not sell.
        /// </summary>
        public static ProductMetadata GetProductMetadata(string id)
        {
            return _controller?.products.WithID(id)?.metadata;
        }

        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);

            PurchaseRequested.Subscribe(OnPurchaseRequested).AddTo(this);
            RestorePurchase.Subscribe(x => OnRestorePurchase()).AddTo(this);
        }

        private void Start()
        {
            // Only the kept instance initialises the store.
            if (_instance != this) return;

            // Cleared so that requests are dropped until OnInitialized sets both fields again.
            _controller = null;
            _extensions = null;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // An id is sold only if it is in this catalogue.
            foreach (var item in ProductCatalog.LoadDefaultCatalog().products)
            {
                builder.AddProduct(item.id, item.type);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        private void OnPurchaseRequested(string productId)
        {
            // Offline, or before the store is ready, the request is dropped.
            if (_controller == null || !InternetConnectionManager.HasConnection())
            {
                Debug.LogWarning($"[IAP] purchase of {productId} not sent: store not ready or offline");
                return;
            }

            _controller.InitiatePurchase(productId);
        }

        private void OnRestorePurchase()
        {
            // When the store is not ready or the device is offline, a restore request does
            // nothing, and no popup is shown.
            if (_extensions == null || !InternetConnectionManager.HasConnection()) return;

            // Restored purchases arrive through ProcessPurchase; the popup tells the player it is
            // done.
            _extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(result =>
            {
                Debug.Log($"[IAP] restore finished: {result}");
                RestorePurchasePopUp.Show.Fire();
            });
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _extensions = extensions;
            IAPControllerInitComplete.Fire();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Only logged; _controller stays null, so later purchase requests are dropped.
            Debug.LogWarning($"[IAP] store initialisation failed: {error}");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var id = e.purchasedProduct.definition.id;
            Debug.Log($"[IAP] purchased {id}");

            if (id == IAPIds.IAP_IDS_NO_ADS)
            {
                // The no-ads product is matched by id before the type is checked.
                PlayerProfile.ChangeAdsStatus(AdsDisplayStatus.HideIntrusive);
            }
            else if (e.purchasedProduct.definition.type == ProductType.Subscription)
            {
                // Any product of subscription type sets the status to Purchased.
                PlayerProfile.SetSubscriptionStatus(SubscriptionStatus.Purchased, true);
            }
            else
            {
                // Every other product grants the hard currency that the monetization settings give
                // for its id.
                PlayerProfile.AddHardCurrency(RuntimeSettings.Settings.MonetizationSettings.GetHardCurrencyValueByIAPId(id));
            }

            // The grant above has already been made, so the store is told the purchase is
            // finished.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Only logged; nothing is granted.
            Debug.Log($"[IAP] purchase of {product.definition.id} failed: {failureReason}");
        }
    }
}
