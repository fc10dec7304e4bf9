using UnityEngine;

/// <summary>
/// Plays sounds through this object's AudioSource: either the source's own clip, or a chosen entry
/// from clips as a one-shot.
/// </summary>
public class PlaySoundAnimEvent : MonoBehaviour
{
    public AudioClip[] clips;
    AudioSource audioSource;

    private void Awake() {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlaySound() 
    {
        audioSource.Play();
    }

    public void PlaySoundFromArray(int id) 
    {
        // The id must be a valid index into clips.
        audioSource.PlayOneShot(clips[id]);
    }
}
