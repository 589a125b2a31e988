// Stand-in for the ad SDK's analytics call, a service that is not rebuilt here: each event is
// written as one log line and kept, for a caller to read.
using System;
using System.Collections.Generic;

public static class MrAdManager
{
    public static readonly List<(string eventName, string key, string value)> events = new List<(string, string, string)>();

    public static void Event(string eventName, string key, string value)
    {
        events.Add((eventName, key, value));
        Console.WriteLine("[ad event] " + eventName + " " + key + " " + value);
    }
}
