/*
 * Plays the light or heavy impact haptic preset; it keeps no state, so the calls need no order.
 */
using Lofelt.NiceVibrations;
using UnityEngine;

public class VibrationManager : MonoBehaviour
{
    public void LightVibration()
    {
        HapticPatterns.PlayPreset(HapticPatterns.PresetType.LightImpact);
    }

    public void HeavyVibration()
    {
        HapticPatterns.PlayPreset(HapticPatterns.PresetType.HeavyImpact);
    }
}
