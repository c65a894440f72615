/*
 * Serializable settings for one player gun, filled in per gun by the scene setup: firing type,
 * damage, spread, delay, range, clip size, reload time, sounds, and casing and magazine prefabs.
 */
using UnityEngine;

[System.Serializable]
public class Gun {
    public enum GunType { SemiAutomatic, Automatic }

    public GunType type;
    public int damage;
    public int headshotMultiplier;
    public float spread;
    public float spreadPerShot;
    public float delay;
    public float range;
    public int bulletAmount;
    public float bulletForce;
    public int ammoPerClip;
    public float reloadTime;
    public AudioClip shotSound;
    public AudioClip noAmmoSound;
    public AudioClip reloadSound;
    public GameObject bulletPrefab;
    public GameObject clipPrefab;
}
