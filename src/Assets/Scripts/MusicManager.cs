/*
 * Keeps one music player across scenes that plays randomly chosen tracks one after another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public static MusicManager music;
    AudioSource audioSource;
    public List<AudioClip> tracks = new List<AudioClip>();

    private void Awake()
    {
        if (music == null)
        {
            music = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (music != this)
        {
            Destroy(this.gameObject);
            return;
        }

        audioSource = gameObject.GetComponent<AudioSource>();
    }

    void Start()
    {
        if (tracks.Count > 0)
        {
            ChooseSong();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void ChooseSong()
    {
        // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can come
        // up, including the track just played.
        audioSource.clip = tracks[Random.Range(0, tracks.Count)];
        audioSource.Play();
        StartCoroutine(Song());
    }

    IEnumerator Song()
    {
        // Waits for the clip's length and then chooses again, so the chain keeps itself going.
        yield return new WaitForSeconds(audioSource.clip.length);
        ChooseSong();
    }
}
