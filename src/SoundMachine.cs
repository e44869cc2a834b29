using UnityEngine;

/// <summary>
/// Plays the sound cues other scripts ask for by number; the number indexes sounds.
/// </summary>
public class SoundMachine : MonoBehaviour {
    public AudioSource[] sounds;

    public void StartExternalSoundPlay(int soundnr) {
        sounds[soundnr].Play();
    }
}
