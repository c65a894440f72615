/*
 * Keeps a static reference to the most recently awoken instance and cross-fades its AudioSource
 * between ambience clips: UpdateSound, run as a coroutine, lowers the volume to zero over fadeTime
 * seconds, switches to ambience[clipIndex] and plays it, then raises the volume back up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
    public static SoundManager sound;
    public List<AudioClip> ambience;
    public int soundIndex;
    public float fadeTime = 1f;

    AudioSource audioSource;

    private void Awake() {
        sound = this;
        audioSource = GetComponent<AudioSource>();
    }

    public IEnumerator UpdateSound(int clipIndex) {
        soundIndex = clipIndex;

        for (float volume = audioSource.volume; volume > 0; volume -= Time.deltaTime / fadeTime) {
            audioSource.volume = volume;
            yield return null;
        }

        audioSource.clip = ambience[clipIndex];
        audioSource.Play();

        for (float volume = 0; volume < 1; volume += Time.deltaTime / fadeTime) {
            audioSource.volume = volume;
            yield return null;
        }
        // Set to exactly 1, because the loop stops on its last value below 1.
        audioSource.volume = 1;
    }
}
