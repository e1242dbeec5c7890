/*
 * Tracks player thirst from 1 (full) down to 0. Outside the tutorial it drains each frame at the
 * configured speed and publishes the value; picking up a bottle refills by a configured amount
 * capped at 1, and a new game or a revive resets it to full.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThirstBehaviour : MonoBehaviour
{
    #region Variables
    private float thirstDecreaseSpeed;
    private float thirstRestoreAmount;
    private float currentThirstAmount = 1;

    private List<Subscription> subscriptionList = new List<Subscription>();
    #endregion

    #region BuiltInMethods
    void Awake()
    {
        subscriptionList.Add(EventAggregator.GameplayRequested.Subscribe(ResetThirst));
        subscriptionList.Add(EventAggregator.BottlePickedUp.Subscribe(HandleBottlePickUp));
        subscriptionList.Add(EventAggregator.PlayerReviveRequested.Subscribe(HandlePlayerRevive));

        LoadConfigValues();

        ResetThirst();
    }

    void Update()
    {
        if (GameController.isTutorial)
        {
            return;
        }

        if (currentThirstAmount > 0)
        {
            // Drain per frame is speed times delta: at speed 0.05 a full bar empties in 20
            // seconds, and the clamp keeps it from going below 0.
            currentThirstAmount -= thirstDecreaseSpeed * GameController.deltaTime;
            currentThirstAmount = Mathf.Max(0, currentThirstAmount);
        }

        // Published every frame, even at 0, so the HUD bar always tracks the current value.
        EventAggregator.PlayerThirstChanged.Publish(currentThirstAmount);
    }

    void OnDestroy()
    {
        foreach (var eventSubscription in subscriptionList)
        {
            eventSubscription.Unsubscribe();
        }
    }
    #endregion

    #region DefaultMethods
    private void ResetThirst()
    {
        currentThirstAmount = 1;
    }

    private void LoadConfigValues()
    {
        thirstDecreaseSpeed = DataController.GetFloatValue("ThirstDecreaseSpeed");
        thirstRestoreAmount = DataController.GetFloatValue("ThirstRestoreAmount");
    }
    #endregion

    #region EvendHandling
    private void HandleBottlePickUp()
    {
        EventAggregator.SoundRequested.Publish(SoundType.Drink);

        currentThirstAmount += thirstRestoreAmount;
        // Capped at 1: at 0.8 with a restore amount of 0.3 the result is 1, not 1.1.
        currentThirstAmount = Mathf.Min(currentThirstAmount, 1);
        // Published here too, so the bar updates at once even during the tutorial, when Update
        // returns early.
        EventAggregator.PlayerThirstChanged.Publish(currentThirstAmount);
    }

    private void HandlePlayerRevive()
    {
        ResetThirst();
    }
    #endregion
}
