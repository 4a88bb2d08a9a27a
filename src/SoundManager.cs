/*
 * Plays the Resources/Sounds clip named after the type once, through this AudioSource.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public void PlaySoundOneShotButton(SoundType type)
    {
        GetComponent<AudioSource>().PlayOneShot(Resources.Load<AudioClip>("Sounds/" + type));
    }
}
