// Stand-in for the device's haptic (vibration) service: records each effect the game plays.
using System.Collections.Generic;

namespace Device
{
    public static class HapticsDevice
    {
        /// <summary>
        /// Names of the effects played, oldest first.
        /// </summary>
        public static readonly List<string> Played = new List<string>();

        public static void Play(string effectName)
        {
            Played.Add(effectName);
        }
    }
}
