/*
 * Per-attempt statistics for analytics: event handlers count bottle pickups, ash clouds and revive
 * use, and GameController adds game time through TimerUpdate. Subscribe and Unsubscribe must be
 * called explicitly; the constructor only zeroes the values.
 */
using System;
using System.Collections.Generic;

public class GameTryData
{
  public float tryTimeSeconds;
  public bool isReviveUsed;
  public float bottlesPickedUp;
  public float ashCloudInteracted;
  private List<Subscription> subscriptionList = new List<Subscription>();

  public GameTryData()
  {
    this.Reset();
  }

  public void Subscribe()
  {
    this.subscriptionList.Add(EventAggregator.BottlePickedUp.Subscribe(this.HandleBottlePickUp));
    this.subscriptionList.Add(EventAggregator.AshCloudCreated.Subscribe(this.HandleAshCloudCreation));
    this.subscriptionList.Add(EventAggregator.PlayerReviveRequested.Subscribe(this.HandleReviveRequest));
  }

  public void Unsubscribe()
  {
    foreach (Subscription subscription in this.subscriptionList)
      subscription.Unsubscribe();
  }

  public void TimerUpdate()
  {
    // Uses GameController.deltaTime, so frozen time adds nothing.
    this.tryTimeSeconds += GameController.deltaTime;
  }

  private void HandleBottlePickUp()
  {
    ++this.bottlesPickedUp;
  }

  private void HandleAshCloudCreation()
  {
    ++this.ashCloudInteracted;
  }

  private void HandleReviveRequest()
  {
    this.isReviveUsed = true;
  }

  /// <summary>
  /// Clears the counters but leaves the subscriptions in place.
  /// </summary>
  public void Reset()
  {
    this.tryTimeSeconds = 0.0f;
    this.isReviveUsed = false;
    this.bottlesPickedUp = 0.0f;
    this.ashCloudInteracted = 0.0f;
  }
}
