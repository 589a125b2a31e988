using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 计时器管理: repeating timers by key, ticked by frame time on an object that the first use creates.
/// A key given again replaces its timer.
/// </summary>
public class TimerManager : MonoBehaviour
{
    private static TimerManager ins;
    private readonly Dictionary<string, Action<object[]>> callbacks = new Dictionary<string, Action<object[]>>();
    private readonly Dictionary<string, float> intervals = new Dictionary<string, float>();
    private readonly Dictionary<string, float> elapsed = new Dictionary<string, float>();

    private static TimerManager Ins
    {
        get
        {
            if (ins == null)
            {
                ins = new GameObject("TimerManager").AddComponent<TimerManager>();
            }
            return ins;
        }
    }

    public static void AddTimerRepeat(string key, float seconds, Action<object[]> callback)
    {
        Ins.callbacks[key] = callback;
        Ins.intervals[key] = seconds;
        Ins.elapsed[key] = 0;
    }

    public static void Destroy(string key)
    {
        Ins.callbacks.Remove(key);
    }

    private void Update()
    {
        foreach (string key in new List<string>(callbacks.Keys))
        {
            elapsed[key] += Time.deltaTime;
            // A callback may stop or replace its own timer.
            while (callbacks.ContainsKey(key) && elapsed[key] >= intervals[key])
            {
                elapsed[key] -= intervals[key];
                callbacks[key](null);
            }
        }
    }
}
