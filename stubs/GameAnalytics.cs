// Stand-in for the GameAnalytics SDK: nothing is sent, each event is printed. The remote
// configuration comes from the setting GA_COMMAND_CENTER, e.g. "inter_timer=45" (pairs split by ",").
using System;
using System.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static event Action OnCommandCenterUpdatedEvent;

        public static void Initialize()
        {
            Console.WriteLine("[GameAnalytics] initialized");
            // Raised on the next frame with nothing fetched, where the real SDK raises it once
            // remote configuration arrives.
            Engine.NextFrame(() => OnCommandCenterUpdatedEvent?.Invoke());
        }

        public static string GetCommandCenterValueAsString(string key)
        {
            string pairs = Environment.GetEnvironmentVariable("GA_COMMAND_CENTER") ?? "";
            return pairs.Split(',').Select(p => p.Split('=', 2)).Where(p => p.Length == 2 && p[0].Trim() == key)
                .Select(p => p[1].Trim()).FirstOrDefault() ?? "";
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            Console.WriteLine($"[GameAnalytics] progression {status} {progression01}");
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score)
        {
            Console.WriteLine($"[GameAnalytics] progression {status} {progression01} score {score}");
        }
    }
}
