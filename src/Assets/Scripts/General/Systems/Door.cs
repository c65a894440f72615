/*
 * A door the player opens through Open, which plays one of three sounds: it opened, it was locked
 * and no matching key was held, or it is disabled. Opening a locked door spends a normal or
 * special key, chosen by special, and saves at once. An opened door loses its colliders and dark
 * overlay and moves to the background layer. Doors register with GameManager so Save can record
 * their sibling index, id and flags.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Door : MonoBehaviour
{
    AudioSource audioSource;
    public GameObject dark;

    public List<Sprite> sprites;
    public List<AudioClip> sounds;

    public bool disabled;
    public bool locked;
    public bool special;

    public bool open;
    public int id;

    DoorData data = new DoorData();

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        dark.SetActive(true);
    }

    private void Start()
    {
        GameManager.control.doors.Add(this);
    }

    public void Save()
    {
        data.index = transform.GetSiblingIndex();
        data.id = id;
        data.disabled = disabled;
        data.locked = locked;
        data.special = special;
        data.open = open;

        GameManager.control.saveData.doors.Add(data);
    }

    public void Open()
    {
        if (!disabled)
        {
            // Special doors take only special keys and the others only normal keys; unlocked doors
            // open without spending any.
            if (!locked || (GameManager.control.keys > 0 && !special) || (GameManager.control.specialKeys > 0 && special))
            {
                open = true;
                if (locked)
                {
                    if (special)
                    {
                        GameManager.control.specialKeys--;
                        GameManager.control.Save();
                    }
                    else
                    {
                        GameManager.control.keys--;
                        GameManager.control.Save();
                    }
                }

                // sounds index 0 is the opening clip, 1 the locked clip and 2 the disabled clip;
                // sprites index 2 is the open look.
                audioSource.clip = sounds[0];
                audioSource.pitch = Random.Range(0.8f, 1.2f);
                audioSource.Play();

                foreach (Collider2D collider in GetComponents<Collider2D>())
                {
                    collider.enabled = false;
                }
                dark.SetActive(false);
                GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                GetComponent<SpriteRenderer>().sprite = sprites[2];
            }
            else
            {
                audioSource.clip = sounds[1];
                audioSource.pitch = Random.Range(0.9f, 1.1f);
                audioSource.Play();
            }
        }
        else
        {
            audioSource.clip = sounds[2];
            audioSource.pitch = Random.Range(0.9f, 1.1f);
            audioSource.Play();
        }
    }
}
