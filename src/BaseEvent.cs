/*
 * Parameterless publish–subscribe event: handlers sit in a list, Publish calls them newest first,
 * and each Subscribe returns a Subscription that removes that handler.
 */
using System;
using System.Collections.Generic;

public class BaseEvent
{
  protected readonly List<Action> _callbacks = new List<Action>();

  public Subscription Subscribe(Action callback)
  {
    this._callbacks.Add(callback);
    return new Subscription(() =>
    {
      if (this._callbacks.Contains(callback))
        this._callbacks.Remove(callback);
    });
  }

  public void Publish()
  {
    for (int index = this._callbacks.Count - 1; index >= 0; --index)
      this._callbacks[index]();
  }
}
