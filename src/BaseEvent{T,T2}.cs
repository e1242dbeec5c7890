using System;
using System.Collections.Generic;

public class BaseEvent<T, T2>
{
  protected readonly List<Action<T, T2>> _callbacks = new List<Action<T, T2>>();

  public Subscription Subscribe(Action<T, T2> callback)
  {
    this._callbacks.Add(callback);
    return new Subscription(() =>
    {
      if (this._callbacks.Contains(callback))
        this._callbacks.Remove(callback);
    });
  }

  /// <summary>
  /// Unlike the parameterless and one-type events, foreach throws if a handler unsubscribes during
  /// publish.
  /// </summary>
  public void Publish(T arg, T2 arg2)
  {
    foreach (Action<T, T2> callback in this._callbacks)
      callback(arg, arg2);
  }
}
