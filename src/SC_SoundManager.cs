using System.Collections.Generic;
using UnityEngine;

public class SC_SoundManager : MonoBehaviour
{
    public static SC_SoundManager Instance { get; private set; }

    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private List<AudioClip> clips = new List<AudioClip>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Plays the clip of that name once; AudioListener.volume mutes it when sound is off.
    /// </summary>
    public static void PlaySoundEffect(string clipName, float volume)
    {
        AudioClip clip = Instance.clips.Find(c => c.name == clipName);
        if (clip)
        {
            Instance.audioSource.PlayOneShot(clip, volume);
        }
    }
}
