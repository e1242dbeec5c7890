/*
 * Holds the removal action an event's Subscribe returns and runs it on Unsubscribe.
 */
using System;

public class Subscription
{
  private Action unsubscribeAction;

  public Subscription(Action unsubscribeAction_)
  {
    this.unsubscribeAction = unsubscribeAction_;
  }

  public void Unsubscribe()
  {
    this.unsubscribeAction();
  }
}
