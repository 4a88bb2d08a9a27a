// Stand-in for Nice Vibrations (Lofelt.NiceVibrations), the phone's haptic motor: a preset played
// is logged.
namespace Lofelt.NiceVibrations
{
    public static class HapticPatterns
    {
        public enum PresetType { LightImpact, HeavyImpact }

        public static void PlayPreset(PresetType presetType) => UnityEngine.Debug.Log("Haptic: " + presetType);
    }
}
