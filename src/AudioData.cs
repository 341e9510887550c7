/*
 * Serializable sound entry: a name, a set of clips, a 0–1 volume, a pitch range and an output
 * mixer group.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public struct AudioData
{
    public string soundName;

    public AudioClip[] clips;

    [Range(0f, 1f)] public float volume;
    [Range(0.5f, 1.5f)] public float pitchMin;
    [Range(0.5f, 1.5f)] public float pitchMax;

    public AudioMixerGroup mixerGroup;
}
