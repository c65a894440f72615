/*
 * Gives a breakable object health that damage counts down, updating its HealthBar. At zero it
 * turns off its colliders and, if explosive, hurts nearby players, enemies and breakables. It then
 * fires onDestroy and removes itself. Live instances register with GameManager so Save can write
 * their transform, health and id into the save data; during a load they destroy themselves
 * instead.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(HealthBar))]
public class Destroyable : MonoBehaviour
{
    public int health;

    public bool explosive;
    public LayerMask layerMask;

    public GameObject instantiatePrefab;

    public UnityEvent onDestroy;
    public int id;

    /// <summary>
    /// One record is reused, so each Save call adds this same object holding the current values.
    /// </summary>
    DestroyableData data = new DestroyableData();
    public bool destroy = true;

    private void Start()
    {
        if (GameManager.control.loading)
        {
            Destroy(gameObject);
        }
        else
            GameManager.control.destroyables.Add(this);
    }

    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.health = health;
        data.id = id;

        GameManager.control.saveData.destroyables.Add(data);
    }

    public void Damage(int damage)
    {
        health -= damage;

        if (health <= 0)
        {
            GetComponent<HealthBar>().healthDisplay = 0;
            foreach (Collider2D col in GetComponents<Collider2D>())
            {
                col.enabled = false;
            }

            if (explosive)
            {
                Instantiate(instantiatePrefab, transform.position, Quaternion.identity);
                // Nearby breakables take 50 and may explode in turn, so blasts can chain from
                // object to object.
                foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, 5f, layerMask))
                {
                    if (col.GetComponent<Player2D>() != null)
                    {
                        col.GetComponent<Player2D>().Damage(20);
                    }
                    else if (col.GetComponent<Enemy>() != null)
                    {
                        col.GetComponent<Enemy>().Damage(50);
                    }
                    else if (col.GetComponent<Destroyable>() != null)
                    {
                        if (col != GetComponent<Collider2D>())
                        {
                            col.GetComponent<Destroyable>().Damage(50);
                        }
                    }
                }
            }

            onDestroy.Invoke();
            // With destroy false the object stays in the scene, colliders off, after onDestroy
            // runs.
            if (destroy) Destroy(gameObject);
        }
        else
        {
            // Treats 100 as full health: 40 left shows as 0.4.
            GetComponent<HealthBar>().healthDisplay = health * 0.01f;
        }
    }

    public void Explode()
    {
        foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, 20f, layerMask))
        {
            if (col.GetComponent<Rigidbody2D>() != null)
            {
                // Passes force 1000, a point two units left of this object and 50 to
                // AddExplosionForce for each body found within 20 units.
                col.GetComponent<Rigidbody2D>().AddExplosionForce(1000, transform.position + new Vector3(-2, 0, 0), 50);
                Debug.Log("Added explosion force to " + col.name);
            }
        }
    }
}
