/*
 * Sends the player to another scene when a Player-tagged collider enters this trigger, fading the
 * screen first.
 */
using UnityEngine;

public class NextLevel : MonoBehaviour
{
    public string level;
    public float fadeTime;
    public float fadeSmoothing;
    public Color fade = Color.black;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // Both coroutines run on this component, so they stop when its scene unloads; the
            // scene load has already started by then.
            StartCoroutine(GameManager.control.guiManager.FadeTo(fadeTime, fadeSmoothing, fade));
            GameManager.control.playerPos = new Vector3(0, 0, 0);
            StartCoroutine(GameManager.control.GoToScene(level));
        }
    }
}
