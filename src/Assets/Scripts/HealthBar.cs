/*
 * Creates a health sprite above the object and stretches its width every frame to match
 * healthDisplay.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public float healthDisplay = 0f;

    private SpriteRenderer sprite;
    public GameObject healthPrefab;
    private GameObject health;
    public float sizeMultiplier = 1;
    public Vector3 offset = new Vector3(0, 2, 0);


    private void Awake()
    {
        health = Instantiate(healthPrefab, transform.position + offset, new Quaternion(0, 0, 0, 0));
        sprite = health.GetComponent<SpriteRenderer>();
        // Parenting the bar makes it follow the object.
        health.transform.SetParent(transform);
    }

    private void Update()
    {
        Vector2 temp = sprite.size;
        // Width is healthDisplay times sizeMultiplier, for example 0.5 × 4 = 2 units.
        temp.x = healthDisplay * sizeMultiplier;
        sprite.size = temp;
    }
}
