/*
 * One-argument event that appends handlers on Subscribe and calls them last to first on Publish,
 * so a handler removing itself mid-publish does not shift those still to run.
 */
using System;
using System.Collections.Generic;

public class BaseEvent<T>
{
  protected readonly List<Action<T>> _callbacks = new List<Action<T>>();

  public Subscription Subscribe(Action<T> callback)
  {
    this._callbacks.Add(callback);
    return new Subscription(() =>
    {
      if (this._callbacks.Contains(callback))
        this._callbacks.Remove(callback);
    });
  }

  public void Publish(T arg)
  {
    for (int index = this._callbacks.Count - 1; index >= 0; --index)
      this._callbacks[index](arg);
  }
}
