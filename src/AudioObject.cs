using UnityEngine;

/// <summary>
/// One-shot sound: plays a clip at a point from a temporary object that is removed once the clip
/// has played.
/// </summary>
public static class AudioObject
{
    public static void Play(AudioClip clip, Vector3 position)
    {
        GameObject go = new GameObject("AudioObject");
        go.transform.position = position;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        Object.Destroy(go, clip.length);
    }
}
