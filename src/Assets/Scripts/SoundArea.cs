/*
 * Holds a clip index and an audio mixer snapshot for an area.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundArea : MonoBehaviour {
    public int clipIndex;
    public AudioMixerSnapshot snapshot;
}
