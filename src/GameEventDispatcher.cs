/*
 * Keeps one combined delegate per event name and calls it with the data wrapped in a GameEvent.
 * DispatchEvent<T> only invokes a delegate that is an Action<GameEvent<T>>, so a listener must be
 * added with T set to GameEvent of the data type; any other is skipped. Removing the last listener
 * leaves a null entry, which dispatch ignores.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 游戏事件分发: listeners by event name, each called with a GameEvent carrying the data.
/// </summary>
public class GameEventDispatcher
{
    private readonly Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

    public void AddEventListener<T>(string eventName, Action<T> listener)
    {
        listeners.TryGetValue(eventName, out Delegate current);
        listeners[eventName] = Delegate.Combine(current, listener);
    }

    public void RemoveEventListener<T>(string eventName, Action<T> listener)
    {
        if (listeners.TryGetValue(eventName, out Delegate current))
        {
            listeners[eventName] = Delegate.Remove(current, listener);
        }
    }

    public void DispatchEvent<T>(string eventName, T data)
    {
        if (listeners.TryGetValue(eventName, out Delegate current))
        {
            (current as Action<GameEvent<T>>)?.Invoke(new GameEvent<T> { data = data });
        }
    }
}
