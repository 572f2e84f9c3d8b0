// Stand-in for the device's haptic (vibration) service: an effect played does nothing.
namespace Device
{
    public static class HapticsDevice
    {
        public static void Play(string effectName)
        {
        }
    }
}
