/*
 * Three-argument event: Subscribe appends a handler and returns a Subscription whose action
 * removes it if still present; Publish passes the same arguments to each handler in subscription
 * order.
 */
using System;
using System.Collections.Generic;

public class BaseEvent<T, T2, T3>
{
  protected readonly List<Action<T, T2, T3>> _callbacks = new List<Action<T, T2, T3>>();

  public Subscription Subscribe(Action<T, T2, T3> callback)
  {
    this._callbacks.Add(callback);
    return new Subscription(() =>
    {
      if (this._callbacks.Contains(callback))
        this._callbacks.Remove(callback);
    });
  }

  public void Publish(T arg, T2 arg2, T3 arg3)
  {
    foreach (Action<T, T2, T3> callback in this._callbacks)
      callback(arg, arg2, arg3);
  }
}
