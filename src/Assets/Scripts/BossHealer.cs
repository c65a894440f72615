/*
 * Heal points per second and beam line used by Boss.
 */
using UnityEngine;

public class BossHealer : MonoBehaviour {
    public float amount = 1f;

    public LineRenderer laser;
}
