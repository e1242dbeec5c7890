/*
 * Shows either a use button with the heart count or a buy button with a plus sign, depending on
 * whether the player has any hearts left. The view is refreshed each time the object is enabled
 * and again on every hearts-purchased event. Pressing use spends one heart and publishes a revive
 * request.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class HeartReviveBeahaviour : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI heartsAmountText;
    [SerializeField] private Button useBtn;
    [SerializeField] private IAPButton buyBtn;

    private const string HEARTS_AMOUNT_TEXT = "{0}";

    private List<Subscription> subscriptionList = new List<Subscription>();

    private void Awake()
    {
        useBtn.onClick.AddListener(UseBtnPressed);
        buyBtn.onPurchaseComplete.AddListener(DataController.HeartsPackSuccessfulPurchase);
        // OnEnable also serves as the purchase handler, so a completed purchase re-runs the button
        // and text refresh; this subscription is released in OnDestroy.
        subscriptionList.Add(EventAggregator.HeartsPurchased.Subscribe(OnEnable));
    }

    private void OnEnable()
    {
        if(DataController.heartsAmount > 0)
        {
            useBtn.gameObject.SetActive(true);
            buyBtn.gameObject.SetActive(false);
        }
        else
        {
            useBtn.gameObject.SetActive(false);
            buyBtn.gameObject.SetActive(true);
        }
        if (DataController.heartsAmount > 0)
        {
            heartsAmountText.text = string.Format(HEARTS_AMOUNT_TEXT, DataController.heartsAmount);
        }
        else
        {
            heartsAmountText.text = "+";
        }
    }
    
    private void UseBtnPressed()
    {
        // useBtn is the only caller, and OnEnable shows it only while the count is above zero.
        DataController.heartsAmount -= 1;
        EventAggregator.PlayerReviveRequested.Publish();
    }

    private void OnDestroy()
    {
        foreach (Subscription subscription in subscriptionList)
        {
            subscription.Unsubscribe();
        }
    }
}
