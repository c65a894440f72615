/*
 * Drives a 2D boss that aims a laser child at the player every frame, chases the player while
 * inside detectionRange and alternates between waiting and firing laser attacks picked at random
 * from the attacks list. Idle polls the player's distance and, once in range, freezes the aim and
 * raises the Animator's Attacking flag; Fire clears that flag, re-enables aiming and schedules the
 * next Idle. The look field is the state these three share. Save copies position, rotation, id and
 * health into the game manager's save data, and Damage updates the health bar and spawns debris on
 * death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guarantees the HealthBar that Damage fetches with GetComponent is present.
/// </summary>
[RequireComponent(typeof(HealthBar))]
public class BossOld : MonoBehaviour
{
    public GameObject laserBeamPrefab;
    public GameObject laser;
    Animator anim;

    public float speed;
    public float detectionRange;
    public float rotationSpeed = 45f;

    /// <summary>
    /// Only colliders on these layers can stop or be hit by the attack raycasts.
    /// </summary>
    public LayerMask layerMask;
    public int damage = 20;

    public int health;
    public List<AttackOld> attacks = new List<AttackOld>();
    public List<GameObject> destroyPrefab;

    public int id;
    /// <summary>
    /// One BossData instance is kept and refilled by every Save call rather than a new one per
    /// call.
    /// </summary>
    BossData data = new BossData();

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        StartCoroutine(Idle(0.5f));
    }

    /// <summary>
    /// While false, Update stops re-aiming the laser so an attack's sweep can rotate it freely;
    /// Idle clears it when an attack begins and Fire sets it again at the end.
    /// </summary>
    bool look = true;

    public void Save()
    {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        // Stores the raw quaternion components, not Euler angles, so all four are needed to
        // rebuild the rotation.
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.id = id;
        data.health = health;

        GameManager.control.saveData.bosses.Add(data);
    }

    // Update is called once per frame
    void Update()
    {
        Transform target = GameManager.control.player.transform;
        if (look)
        {
            //Make Laser face Player
            float AngleRad = Mathf.Atan2(target.transform.position.y - laser.transform.position.y, target.transform.position.x - laser.transform.position.x);
            float AngleDeg = Mathf.Rad2Deg * AngleRad;
            laser.transform.rotation = Quaternion.Euler(0, 0, AngleDeg);
        }
        //------------------------------------------------------

        if (Vector2.Distance(transform.position, GameManager.control.player.transform.position) < detectionRange)
        {
            //Move towards Player
            Vector2 direction = new Vector2((transform.position.x - GameManager.control.player.transform.position.x) * speed, (transform.position.y - GameManager.control.player.transform.position.y) * speed);
            GetComponent<Rigidbody2D>().velocity = -direction;
            //------------------------------------------------------
        }

        // Flips the sprite to face the travel direction; a velocity x of exactly zero keeps the
        // current facing.
        if (GetComponent<Rigidbody2D>().velocity.x < 0)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else if (GetComponent<Rigidbody2D>().velocity.x > 0)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    IEnumerator Fire()
    {
        // Random.Range with ints excludes the upper bound, so any entry can be chosen, but the
        // list must not be empty or the index is out of range.
        AttackOld attack = attacks[Random.Range(0, attacks.Count)];
        // Sweep attacks divide the circle by 12 * step degrees, so a spread of 0 falls back to 1
        // to keep the loop advancing.
        float step = attack.spread > 0 ? attack.spread : 1;
        // Only type 0 produces shots; any other type skips straight to the log and the next Idle.
        if (attack.type == 0)
        {
            if (attack.id == 0)
            {
                for (int i = 0; i < attack.amount; i++)
                {
                    Quaternion rotation = laser.transform.rotation;
                    // Jitters the quaternion's z component directly by up to plus or minus spread
                    // hundredths, and all amount shots fire in the same frame.
                    rotation.z = laser.transform.rotation.z + Random.Range(attack.spread * -.01f, attack.spread * .01f);

                    RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, rotation * Vector2.right, Mathf.Infinity, layerMask);

                    if (hit.collider != null)
                    {
                        if (hit.collider.tag == "Player")
                        {
                            hit.collider.GetComponent<Player2D>().Damage(damage * attack.damage);
                        }
                        else if (hit.collider.tag == "BossHealer")
                        {
                            hit.collider.GetComponent<Destroyable>().Damage(damage * attack.damage);
                        }

                        GameObject laserBeam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);

                        laserBeam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                        laserBeam.GetComponent<LineRenderer>().SetPosition(1, hit.point);
                    }
                    else
                    {
                        GameObject laserBeam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);

                        laserBeam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                        laserBeam.GetComponent<LineRenderer>().SetPosition(1, laser.transform.position + (rotation * Vector2.right) * 10);
                    }
                }
            }
            else if (attack.id == 1)
            {
                // With amount 1 and step 1 this runs 30 times (f = 0, 12, ... 348); a spread of 2
                // halves that to 15.
                for (float f = 0; f < 360 * attack.amount; f += 12 * step)
                {
                    Quaternion rotation = laser.transform.rotation;
                    RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, rotation * Vector2.right, Mathf.Infinity, layerMask);

                    if (hit.collider != null)
                    {
                        if (hit.collider.tag == "Player")
                        {
                            // Sweep hits deal half damage with integer division, so 20 * 3 / 2
                            // gives 30 and an odd product such as 15 * 1 / 2 truncates to 7.
                            hit.collider.GetComponent<Player2D>().Damage(damage * attack.damage / 2);
                        }
                        else if (hit.collider.tag == "BossHealer")
                        {
                            hit.collider.GetComponent<Destroyable>().Damage(damage * attack.damage / 2);
                        }

                        GameObject laserBeam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);

                        laserBeam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                        laserBeam.GetComponent<LineRenderer>().SetPosition(1, hit.point);
                    }
                    else
                    {
                        GameObject laserBeam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);

                        laserBeam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                        laserBeam.GetComponent<LineRenderer>().SetPosition(1, transform.position + (rotation * Vector2.right) * 10);
                    }

                    laser.transform.rotation = Quaternion.Euler(0, 0, f + rotation.z);
                    // Each sweep step waits 0.05 * delay seconds, so delay 1 over 30 steps takes
                    // about 1.5 seconds.
                    yield return new WaitForSeconds(0.05f * attack.delay);
                }
            }
            else if (attack.id == 2)
            {
                for (float f = 0; f < 360 * attack.amount; f += 12 * step)
                {
                    // With step 1 this fires four beams per outer step, all in the same frame,
                    // since the wait sits only in the outer loop.
                    for (float g = 0; g < 360; g += 90 * step)
                    {
                        Quaternion rotation = laser.transform.rotation;
                        RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, rotation * Vector2.right, Mathf.Infinity, layerMask);

                        if (hit.collider != null)
                        {
                            if (hit.collider.tag == "Player")
                            {
                                hit.collider.GetComponent<Player2D>().Damage(damage * attack.damage / 2);
                            }
                            else if (hit.collider.tag == "BossHealer")
                            {
                                hit.collider.GetComponent<Destroyable>().Damage(damage * attack.damage / 2);
                            }

                            GameObject laserBeam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);

                            laserBeam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                            laserBeam.GetComponent<LineRenderer>().SetPosition(1, hit.point);
                        }
                        else
                        {
                            GameObject laserBeam = Instantiate(laserBeamPrefab, laser.transform.position, laser.transform.rotation);

                            laserBeam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);
                            laserBeam.GetComponent<LineRenderer>().SetPosition(1, transform.position + (rotation * Vector2.right) * 10);
                        }

                        laser.transform.rotation = Quaternion.Euler(0, 0, g + f + rotation.z);
                    }

                    yield return new WaitForSeconds(0.05f * attack.delay);
                }
            }
        }

        Debug.Log("Boss performed attack #" + attack.type + ", " + attack.id);

        look = true;
        // The next pause is random between delay / 100 and three times delay, e.g. 0.02 to 6
        // seconds for delay 2.
        StartCoroutine(Idle(Random.Range(attack.delay * .01f, attack.delay * 3)));

        anim.SetBool("Attacking", false);
    }


    IEnumerator Idle(float time)
    {
        yield return new WaitForSeconds(time);
        
        // Out of range, Idle restarts itself every half second and keeps polling until the player
        // comes close.
        if (Vector2.Distance(transform.position, GameManager.control.player.transform.position) < detectionRange)
        {
            look = false;

            anim.SetBool("Attacking", true);
        }
        else
        {
            StartCoroutine(Idle(0.5f));
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "BossHealer")
        {
            if (health < 250)
            {

            }
        }
    }

    public void Damage(int damage)
    {
        health -= damage;
        // The bar value is health scaled by 0.005, so 200 health shows 1.0 and 100 shows 0.5.
        GetComponent<HealthBar>().healthDisplay = health * 0.005f;

        if (health <= 0)
        {
            // Each death prefab is spawned at the boss's pose before the boss object is destroyed.
            for (int i = 0; i < destroyPrefab.Count; i++)
            {
                Instantiate(destroyPrefab[i], transform.position, transform.rotation);
            }

            Destroy(gameObject);
        }
    }
}

[System.Serializable]
public class AttackOld
{
    public int type;
    public int id;

    /// <summary>
    /// Multiplied by the boss's damage field to get the damage per hit.
    /// </summary>
    public int damage;
    public float spread;
    /// <summary>
    /// Scales both the wait between sweep steps and the random idle time after the attack.
    /// </summary>
    public float delay;

    /// <summary>
    /// Shot count for the scatter attack, or number of full turns for the sweep attacks.
    /// </summary>
    public int amount = 1;
}
