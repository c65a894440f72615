/*
 * Runs a 2D boss enemy that, once it spots the player or is close, faces and pushes toward them
 * and fires random attacks from its list: melee within 3 units, and projectile, laser or summon
 * beyond that. Update drives the chase and the attack choice, and starts the Attack coroutine,
 * which lowers speedMult until it ends. attackDelay and cooldown control how often and how long
 * the boss engages. Damage lowers health and calls Die once. Healers entering its trigger start
 * Heal coroutines that restore health and draw beams, and Start registers the boss with
 * GameManager for Save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(HealthBar))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class Boss : MonoBehaviour {
    Animator anim;
    Rigidbody2D rb;

    public int health = 50;
    public float speed = 5f;
    public List<Attack> attacks;

    public Transform shot;
    public Transform laser;

    AudioSource audioSource;

    /// <summary>
    /// Starting health, captured in Start; Heal never raises health past it.
    /// </summary>
    int maxHealth;

    /// <summary>
    /// Scales the chase force; Attack sets it to -0.1, so the boss drifts slightly backwards while
    /// attacking, then restores 1.
    /// </summary>
    float speedMult = 1f;

    public float detectionRange;

    public LayerMask layerMask;
    public LayerMask coverMask;

    public Vector3 raycastOffset = new Vector3(0f, 2f, 0f);

    List<Transform> healers = new List<Transform>();

    public float FOV = 45f;

    public int damage;
    /// <summary>
    /// Time.time before which no new attack starts; each chosen attack moves it forward by its
    /// delayAmount.
    /// </summary>
    float attackDelay;

    public int id;

    public enum AttackType { Projectile, Laser, Summon, Melee }

    public bool flying;
    public bool ranged;

    public GameObject bulletPrefab;
    public GameObject laserPrefab;
    public GameObject summonPrefab;
    public GameObject deadBossPrefab;
    public AudioClip deathSound;
    public AudioClip hurtSound;
    public AudioClip headShotSound;

    bool dead;

    /// <summary>
    /// Facing unit vector used by the melee ray, the field-of-view test and summon placement, and
    /// saved as dirX.
    /// </summary>
    Vector3 direction;

    /// <summary>
    /// Frames of pursuit left after the player was last seen: CanSeePlayer sets 500 and Update
    /// counts down once per frame; a negative value pauses the boss until Update counts it back up
    /// to zero.
    /// </summary>
    public int cooldown;

    private void Start() {
        // While loading, the scene copy removes itself without registering.
        if (GameManager.control.loading) {
            Destroy(gameObject);
        } else {
            maxHealth = health;

            // Initial facing follows the sign of the x scale, so -1 faces left.
            direction = Vector2.right * transform.localScale.x;

            GameManager.control.bosses.Add(this);

            audioSource = GetComponent<AudioSource>();
            rb = GetComponent<Rigidbody2D>();
            anim = GetComponent<Animator>();

            // Needs a second AudioSource on the object; its pitch is randomized once per boss.
            GetComponents<AudioSource>()[1].pitch = Random.Range(0.5f, 1.5f);

            anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
        }
    }

    BossData data = new BossData();

    /// <summary>
    /// Appends position, raw quaternion components, health, id and facing to the shared save list.
    /// </summary>
    public void Save() {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.health = health;
        data.id = id;
        data.dirX = direction.x;

        GameManager.control.saveData.bosses.Add(data);
    }

    private void Update() {

        // Redraws each healer's beam every frame so both ends follow their objects.
        foreach (Transform healer in healers) {
            healer.GetComponent<BossHealer>().laser.SetPosition(0, healer.position);
            healer.GetComponent<BossHealer>().laser.SetPosition(1, transform.position + raycastOffset);
        }

        // Only a living boss with non-negative cooldown acts; with a negative cooldown it only
        // counts up.
        if (health > 0 && cooldown >= 0) {
            // CanSeePlayer runs first and refreshes cooldown on success; otherwise pursuit goes on
            // while cooldown lasts or while the player is under 6 units away.
            if (CanSeePlayer() || cooldown > 0 || Vector2.Distance(transform.position, GameManager.control.player.transform.position) < 6f) {
                if (GameManager.control.player.transform.position.x > transform.position.x) {
                    direction = Vector2.right;
                    transform.localScale = new Vector3(1f, 1f, 1f);
                } else {
                    direction = Vector2.left;
                    transform.localScale = new Vector3(-1f, 1f, 1f);
                }

                Vector2 vel = rb.velocity;

                if (Vector2.Distance(transform.position, GameManager.control.player.transform.position) > 3f) {
                    // Beyond 3 units only non-melee attacks are used; the Exists check guarantees
                    // that the reroll loop below ends.
                    if (attackDelay < Time.time && attacks.Exists(a => a.type != AttackType.Melee)) {
                        Attack attack = attacks[Random.Range(0, attacks.Count)];

                        while (attack.type == AttackType.Melee) {
                            attack = attacks[Random.Range(0, attacks.Count)];
                        }

                        StartCoroutine(Attack(attack));

                        attackDelay = Time.time + attack.delayAmount;
                    }



                    // vel.x holds the negated push, so AddForce(-vel) pushes toward the facing
                    // side: with speed 5 the force is 5, or 0.5 backwards while speedMult is -0.1.
                    vel.x = transform.localScale.x * -speed * speedMult;

                } else {
                    // Within 3 units only melee attacks are chosen, rerolling until one comes up.
                    if (attackDelay < Time.time && attacks.Exists(a => a.type == AttackType.Melee)) {
                        Attack attack = attacks[Random.Range(0, attacks.Count)];

                        while (attack.type != AttackType.Melee) {
                            attack = attacks[Random.Range(0, attacks.Count)];
                        }

                        // A melee attack has no yield, so it runs to the end inside
                        // StartCoroutine, before the next line updates attackDelay.
                        StartCoroutine(Attack(attack));

                        attackDelay = Time.time + attack.delayAmount;
                    }
                }

                anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));

                // The y part of -vel opposes vertical velocity; within 3 units vel is the raw
                // velocity, so the force only damps motion.
                rb.AddForce(-vel);
            }

            if (cooldown > 0) {
                cooldown--;
            }
        } else if (health > 0) {
            cooldown++;
        }
    }

    /// <summary>
    /// Performs one attack of the given type; speedMult stays at -0.1 until the coroutine ends,
    /// which for laser and summon attacks comes after their waits.
    /// </summary>
    IEnumerator Attack(Attack attack) {
        speedMult = -0.1f;

        Debug.Log("Boss Attack");

        if (attack.type == AttackType.Melee) {
            anim.SetTrigger("Hit");

            // Melee reach is a 3-unit ray from the raised origin in the facing direction.
            RaycastHit2D hit = Physics2D.Raycast(transform.position + raycastOffset, direction, 3f, layerMask);

            if (hit.collider != null) {
                Debug.DrawLine(transform.position + raycastOffset, hit.point, Color.green, attack.delayAmount);

                // attackDelay still holds the value Update checked, because Update reassigns it
                // only after this synchronous pass.
                if (hit.collider.tag == "Player" && attackDelay < Time.time) {
                    Debug.Log("Somthing has hit the player!");
                    hit.collider.GetComponent<Player2D>().Damage(damage);
                }
            } else {
                Debug.DrawRay(transform.position + raycastOffset, direction, Color.red, attack.delayAmount);
            }
        } else if (attack.type == AttackType.Laser) {
            anim.SetTrigger("Summon");

            // Aims at the player, then waits attack.speed seconds before firing, so the player can
            // leave the line.
            float angle = Mathf.Atan2(GameManager.control.player.transform.position.y - laser.transform.position.y, GameManager.control.player.transform.position.x - laser.transform.position.x);
            float deg = Mathf.Rad2Deg * angle;
            laser.transform.rotation = Quaternion.Euler(0, 0, deg);

            yield return new WaitForSeconds(attack.speed);

            Quaternion rot = laser.transform.rotation;

            // Adds jitter of plus or minus spread times 0.01 to the raw quaternion z component.
            rot.z = laser.transform.rotation.z + Random.Range(attack.spread * -0.01f, attack.spread * 0.01f);

            // An unbounded ray: a hit damages a Player or a BossHealer by damage times
            // attack.damage, and the beam ends at the hit point, otherwise 10 units along the aim.
            RaycastHit2D hit = Physics2D.Raycast(laser.transform.position, rot * Vector2.right, Mathf.Infinity, layerMask);

            if (hit.collider != null) {
                if (hit.collider.tag == "Player") {
                    hit.collider.GetComponent<Player2D>().Damage(damage * attack.damage);
                } else if (hit.collider.tag == "BossHealer") {
                    hit.collider.GetComponent<Destroyable>().Damage(damage * attack.damage);
                }

                GameObject laserBeam = Instantiate(laserPrefab, laser.transform.position, laser.transform.rotation);

                laserBeam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);

                laserBeam.GetComponent<LineRenderer>().SetPosition(1, hit.point);
            } else {
                GameObject laserBeam = Instantiate(laserPrefab, laser.transform.position, laser.transform.rotation);

                laserBeam.GetComponent<LineRenderer>().SetPosition(0, laser.transform.position);

                laserBeam.GetComponent<LineRenderer>().SetPosition(1, laser.transform.position + rot * Vector2.right * 10f);
            }
        } else if (attack.type == AttackType.Projectile) {
            anim.SetTrigger("Launch");

            // The bullet is turned toward the player and given an impulse of attack.speed along
            // its own x axis.
            GameObject bullet = Instantiate(bulletPrefab, shot.position, Quaternion.identity);

            float angle = Mathf.Atan2(GameManager.control.player.transform.position.y - shot.transform.position.y, GameManager.control.player.transform.position.x - shot.transform.position.x);
            float deg = Mathf.Rad2Deg * angle;
            bullet.transform.rotation = Quaternion.Euler(0, 0, deg);
            bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(attack.speed, 0f), ForceMode2D.Impulse);
            bullet.GetComponent<EnemyBullet>().damage = damage * attack.damage;
        } else if (attack.type == AttackType.Summon) {

            anim.SetTrigger("Summon");

            // The point lies spread units ahead on the facing side; a marker spawns there, and
            // half a second later the enemy at GameManager.enemyPrefabs[attack.id] follows.
            Vector3 pos = transform.position + new Vector3(attack.spread * direction.x, 0f);

            Instantiate(summonPrefab, pos, Quaternion.identity);

            yield return new WaitForSeconds(0.5f);

            Instantiate(GameManager.control.enemyPrefabs[attack.id], pos, Quaternion.identity);
        }

        Debug.Log("Boss Completed Attack " + attack.name);
        speedMult = 1f;
    }

    /// <summary>
    /// Health may go negative, and the dead flag keeps Die from running twice. The bar shows health
    /// times 0.01, so 40 health shows 0.4.
    /// </summary>
    public void Damage(int damageAmount) {
        PlaySound(hurtSound);
        anim.SetTrigger("Damage");
        health -= damageAmount;

        if (health <= 0) {
            if (!dead) {
                GetComponent<HealthBar>().healthDisplay = 0f;
                Die();
            }
        } else {
            GetComponent<HealthBar>().healthDisplay = health * 0.01f;
        }
    }

    private void Die() {
        dead = true;
        PlaySound(deathSound);

        anim.SetTrigger("Die");

        GetComponents<AudioSource>()[1].Stop();

        foreach (Collider2D col in GetComponents<Collider2D>()) {
            col.enabled = false;
        }

        // Expects at least one child, whose colliders are disabled too.
        foreach (Collider2D col in transform.GetChild(0).GetComponents<Collider2D>()) {
            col.enabled = false;
        }

        // Kills every Enemy within 20 units of a point 2 above the boss with an overwhelming hit.
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position + new Vector3(0f, 2f), 20);

        foreach (Collider2D col in cols) {
            if (col.GetComponent<Enemy>() != null) {
                col.GetComponent<Enemy>().Damage(99999);
            }
        }

        Instantiate(deadBossPrefab, transform.position, transform.rotation);

        // Sets the player's delay to four seconds from now.
        GameManager.control.player.GetComponent<Player2D>().delay = Time.time + 4f;

        // Removes only this component; the object and its other components stay.
        Destroy(this);
    }

    /// <summary>
    /// True only when the player is within half of FOV from the facing direction (22.5 degrees for
    /// 45) and the first coverMask collider within detectionRange is tagged Player; success also
    /// resets cooldown to 500.
    /// </summary>
    protected bool CanSeePlayer() {
        RaycastHit2D hit;

        Vector3 vectorToTarget = GameManager.control.player.transform.position - (transform.position + raycastOffset);
        // if is within the field of view

        if (Vector3.Angle(vectorToTarget, direction) <= FOV * 0.5f) {
            hit = Physics2D.Raycast(transform.position + raycastOffset, vectorToTarget, detectionRange, coverMask);
            if (hit.collider != null) {
                Debug.DrawLine(transform.position + raycastOffset, hit.point, Color.green);

                if (hit.transform.CompareTag("Player")) {
                    cooldown = 500;
                    return true;
                } 
            } else {
                Debug.DrawRay(transform.position + raycastOffset, vectorToTarget, Color.red);
            }
            return false;
        } else {
            return false; // if the target is not within the field of view
        }
    }

    public void PlaySound(AudioClip sound) {
        // Each sound plays on the first AudioSource at a random pitch from 0.8 to 1.2.
        audioSource.pitch = Random.Range(0.8f, 1.2f);
        audioSource.clip = sound;
        audioSource.Play();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == "BossHealer") {
            // Each healer that enters starts its own Heal chain.
            healers.Add(other.transform);

            StartCoroutine(Heal(other.transform));
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if (other.tag == "BossHealer") {
            // Collapses the beam onto the healer as it leaves.
            other.transform.GetComponent<BossHealer>().laser.SetPosition(1, other.transform.position);

            healers.Remove(other.transform);
        }
    }


    /// <summary>
    /// Adds one health per call, capped at maxHealth, waits 1/amount seconds, then restarts while
    /// the healer is still listed; amount 2 heals 2 points per second.
    /// </summary>
    public IEnumerator Heal(Transform healer) {
        float amount = healer.GetComponent<BossHealer>().amount;
        if (health < maxHealth) {
            health++;
        }

        healer.GetComponent<BossHealer>().laser.SetPosition(0, healer.position);
        healer.GetComponent<BossHealer>().laser.SetPosition(1, transform.position + raycastOffset);

        yield return new WaitForSeconds(1f / amount);

        if (healers.Contains(healer))
            StartCoroutine(Heal(healer));
    }
}

/// <summary>
/// spread is laser jitter or summon distance, and speed is laser wait or projectile impulse; damage
/// multiplies the boss damage, delayAmount delays the next attack, and id indexes enemyPrefabs for
/// summons.
/// </summary>
[System.Serializable]
public class Attack {
    public Boss.AttackType type;
    public string name = "Attack";
    public float spread;
    public float speed;
    public float delayAmount = .1f;
    public int damage = 1;
    public int id;
}
