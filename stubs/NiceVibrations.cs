// Stand-in for the Nice Vibrations haptics plug-in: no device to vibrate, so each haptic is printed.
using System;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false)
        {
            Console.WriteLine("[Haptic] " + type);
        }
    }
}
