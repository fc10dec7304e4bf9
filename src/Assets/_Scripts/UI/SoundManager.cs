using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Holds the sound sources and the win and loss clips, and plays effects through the SFX source.
/// Each Awake replaces the static instance.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    
    public AudioSource SFX;
    public AudioSource Music;

    [Space]
    public AudioMixer mainMixer;

    [Header("Sounds")]
    public AudioClip win;
    public AudioClip lost;

    private void Awake()
    {
        instance = this;
    }

    public void PlaySound(AudioClip sound)
    {
        // PlayOneShot lets overlapping effects play together instead of cutting each other off.
        SFX.PlayOneShot(sound);
    }
}
