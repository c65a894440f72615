/*
 * Marks a surface whose id indexes the walker's footstepSounds, replacing its default clip.
 */
using UnityEngine;

public class FootstepSoundOverride : MonoBehaviour
{
    public int id;
}
