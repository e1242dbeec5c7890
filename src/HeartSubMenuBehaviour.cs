/*
 * Heart purchase popup: when enabled it shows the pack offer and the player's current heart count,
 * and it re-renders on each HeartsPurchased event. The store button's completion is handed to
 * DataController, and the close button hides the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;

public class HeartSubMenuBehaviour : MenuBehaviour
{
    #region Variables
    #region SerializeFields
    [SerializeField] private TextMeshProUGUI offerText;
    [SerializeField] private TextMeshProUGUI currentAmountText;
    [SerializeField] private Button closeBtn;
    [SerializeField] private IAPButton purchaseBtn;
    #endregion

    private const string OFFER_TEXT = "Buy {0} hearts for revive?";
    private const string HEARTS_AMOUNT_TEXT = "{0} hearts";

    private List<Subscription> subscriptionList = new List<Subscription>();
    #endregion

    #region BuiltInMethods
    void Awake()
    {
        // Initialize is called from Awake here, so setup runs when the object first wakes rather
        // than waiting for an outside call.
        base.Initialize();

        // OnEnable is reused as the handler so the heart count refreshes right after a purchase or
        // a gift.
        subscriptionList.Add(EventAggregator.HeartsPurchased.Subscribe(OnEnable));

        closeBtn.onClick.AddListener(CloseBtnPressed);

        // Clearing first leaves DataController.HeartsPackSuccessfulPurchase as the only completion
        // listener.
        purchaseBtn.onPurchaseComplete.RemoveAllListeners();
        purchaseBtn.onPurchaseComplete.AddListener(DataController.HeartsPackSuccessfulPurchase);
    }

    void OnEnable()
    {
        // The offer text's number is the pack size, not read from the product.
        offerText.text = string.Format(OFFER_TEXT, DataController.HEART_PACK_1_AMOUNT);
        currentAmountText.text = string.Format(HEARTS_AMOUNT_TEXT, DataController.heartsAmount);
    }

    void OnDestroy()
    {
        foreach (var eventSubscription in subscriptionList)
        {
            eventSubscription.Unsubscribe();
        }
    }
    #endregion

    #region EventHandling
    private void CloseBtnPressed()
    {
        // close
        Disappear();
    }
    #endregion
}
