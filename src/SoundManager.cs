using UnityEngine;

/// <summary>
/// Plays the game's sounds by name through its AudioSource.
/// </summary>
public class SoundManager : MonoBehaviour
{
    static SoundManager instance;
    public AudioClip[] clips;

    void Awake()
    {
        instance = this;
    }

    public static void PlaySound(string name)
    {
        foreach (AudioClip clip in instance.clips)
        {
            if (clip.name == name)
            {
                instance.GetComponent<AudioSource>().PlayOneShot(clip);
            }
        }
    }
}
