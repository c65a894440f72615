/*
 * Runs the player's per-frame input and interaction logic: Update picks a standing or crawling
 * handler from the CharacterController2D state, then handles the shared "Use" button for pickups,
 * doors, interactables and notes. The trigger callbacks fill the pickups, interactions and notes
 * lists and the openableDoor and throwable references that "Use" later consumes. A single
 * timestamp, delay, acts as the cooldown for using, firing, healing, hitting and reloading.
 * Health, ammo, keys, owned items and the gun index live on GameManager.control, which Start
 * expects to exist and which is saved after most pickups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Awake caches this Animator, and every animation parameter below is set on it.
/// </summary>
[RequireComponent(typeof(Animator))]
public class Player2D : MonoBehaviour {
    private Animator anim;
    /// <summary>
    /// Scales the raw mouse screen position before it is converted to a world point for aiming.
    /// </summary>
    public float mouseMultiplier = 1;

    [Header("Prefabs")]
    public GameObject laserPrefab;
    public GameObject shotLaserPrefab;
    public GameObject hitPrefab;
    public GameObject textPrefab;
    public GameObject enemyHitPrefab;

    [Header("Gun And Item Information")]
    public List<Gun> guns;
    public Gun gun;
    /// <summary>
    /// Grows by gun.spreadPerShot for each pellet while it is under gun.spread * 3, and shrinks by
    /// the same step each frame once the cooldown has passed, until it is under gun.spread / 4.
    /// </summary>
    public float spreadMultplier;
    /// <summary>
    /// Subtracted from the mouse's world y, so the aim angle is measured from a point this far
    /// above the pivot.
    /// </summary>
    public float aimOffsetY;
    /// <summary>
    /// Muzzle point: origin of shot raycasts, tracers and the debug aim ray.
    /// </summary>
    public GameObject shot;
    /// <summary>
    /// Trajectory preview, created only while a held object is aimed and destroyed when Aim is
    /// released.
    /// </summary>
    public GameObject laser;
    public LayerMask layerMask;

    /// <summary>
    /// Arm rotation from the previous frame, the starting point of the smoothed gun aim.
    /// </summary>
    private Quaternion lastRot = Quaternion.identity;
    [Header("Item Information")]
    public GameObject arms;
    /// <summary>
    /// Index into items and the Animator's "Equipped" value; UpdateStand treats 1 as the gun, 2 as
    /// healing and 3 as melee.
    /// </summary>
    public int equipped;
    public List<GameObject> items;
    public List<Item> pickups;

    [Header("Interaction Information")]
    public List<Interactable> interactions;
    public List<Note> notes;
    /// <summary>
    /// The object currently carried; throwable below is only the one in trigger range.
    /// </summary>
    public Throwable thrower;
    public Throwable throwable;
    public Door openableDoor;
    /// <summary>
    /// Time.time after which most actions may run again; each action pushes it forward by its own
    /// cooldown.
    /// </summary>
    public float delay;

    [Header("Sound Settings")]
    public List<AudioSource> audioSources;
    public List<AudioClip> itemSounds;
    public List<AudioClip> noteSounds;
    public AudioClip hitSound;
    public List<AudioClip> footstepSounds;

    private void Awake() {
        anim = GetComponent<Animator>();
    }

    private void Start() {
        // Registers this object as the player, moves it to the saved position and restores the
        // saved gun.
        GameManager.control.player = gameObject;
        transform.position = GameManager.control.playerPos;
        if (GameManager.control.gun >= 0) gun = guns[GameManager.control.gun];
    }

    private void Update() {

        // The component is looked up every frame, so crawling can switch on or off at any time and
        // the matching handler runs from that frame on.
        if (!GetComponent<CharacterController2D>().crawling) {
            UpdateStand();
        } else {
            UpdateCrawl();
        }





        // Cooldown agnostic features.

        if (Time.time > delay && spreadMultplier >= gun.spread / 4) {
            spreadMultplier -= gun.spreadPerShot;
        }

        // Pickups
        if (Input.GetButtonDown("Use") && pickups.Count > 0 && delay < Time.time) {
            for (int i = 0; i < pickups.Count; i++) {
                Use(pickups[i]);
            }
            delay = Time.time + 0.5f;
        } else if (Input.GetButtonDown("Use") && openableDoor != null && delay < Time.time) {
            // Shows "Locked" when the door needs a normal or special key the player lacks; Open is
            // still called in both cases, so Door decides whether it actually opens.
            if ((openableDoor.locked && GameManager.control.keys < 1 && !openableDoor.special) || (openableDoor.locked && GameManager.control.specialKeys < 1 && openableDoor.special)) {
                GameObject text = GameObject.Instantiate(textPrefab, openableDoor.transform.position + new Vector3(0, 3), openableDoor.transform.rotation);
                text.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Locked";
            }
            openableDoor.Open();
            delay = Time.time + 0.5f;
        } 
        // Interactions
        else if (Input.GetButtonDown("Use") && interactions.Count > 0 && delay < Time.time) {
            for (int i = 0; i < interactions.Count; i++) {
                Interact(interactions[i]);
            }
            delay = Time.time + 0.5f;
        }
        
        // Notes
        else if (Input.GetButtonDown("Use") && notes.Count > 0 && delay < Time.time) {
            for (int i = 0; i < notes.Count; i++) {
                Read(notes[i]);
            }
            delay = Time.time + 0.5f;
        }

    }

    /// <summary>
    /// Keys 1 to 4 equip slots 0 to 3, each only if the matching ownership flag or gun index says
    /// the item is owned.
    /// </summary>
    void UpdateStand() {

        // Inventory
        if (Input.GetKeyDown("1") && GameManager.control.hasCandle) {
            Equip(0);
        } else if (Input.GetKeyDown("2") && GameManager.control.gun >= 0) {
            Equip(1);
        } else if (Input.GetKeyDown("3") && GameManager.control.hasMedkit) {
            Equip(2);
        } else if (Input.GetKeyDown("4") && GameManager.control.hasBat) {
            Equip(3);
        }

        // Taking hold of an object: gravity off, its colliders disabled so it doesn't collide
        // while carried, and its spin stopped. This shares the "Use" press with Update's checks
        // that follow in the same frame.
        if (throwable != null && Input.GetButtonDown("Use")) {

            throwable.GetComponent<Rigidbody2D>().gravityScale = 0f;
            anim.SetBool("Holding", true);
            anim.SetBool("Heavy", throwable.heavy);
            thrower = throwable;
            foreach (Collider2D collider in thrower.GetComponents<Collider2D>()) {
                collider.enabled = false;
            }
            thrower.GetComponent<Rigidbody2D>().angularVelocity = 0;

        } else if (thrower != null) {

            // Heavy objects ride one unit above the arms; light ones sit on them.
            thrower.transform.position = thrower.heavy ? arms.transform.position + new Vector3(0, 1) : arms.transform.position;

            if (Input.GetButton("Aim")) {

                // Arm rotation
                float angleRad = Mathf.Atan2((Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1))).y - transform.position.y - aimOffsetY, Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1)).x - transform.position.x);
                float angle = Mathf.Rad2Deg * angleRad;
                // Heavy objects are never tilted, so their aim stays level.
                if (!thrower.heavy) {
                    arms.transform.rotation = Quaternion.Euler(0, 0, angle);
                    thrower.transform.rotation = Quaternion.Euler(0, 0, angle);
                } else {
                    arms.transform.rotation = Quaternion.identity;
                    thrower.transform.rotation = Quaternion.identity;
                }
                // Both scale axes take the player's x scale, so facing left gives (-1, -1) and the
                // arms and the held object mirror with the player.
                Vector3 scale = arms.transform.localScale;
                scale.x = transform.localScale.x;
                scale.y = transform.localScale.x;
                arms.transform.localScale = scale;
                thrower.transform.localScale = scale;
                Cursor.visible = false;
                Debug.DrawRay(shot.transform.position, Quaternion.Euler(0, 0, angle) * Vector2.right * 20, Color.white);
                if (laser == null) laser = GameObject.Instantiate(laserPrefab, transform);
                LineRenderer line = laser.GetComponent<LineRenderer>();
                Rigidbody2D rb = thrower.GetComponent<Rigidbody2D>();
                // Passes the held object's position, its facing direction and its mass, together
                // with the preview's LineRenderer.
                TrajectorySimulation.PhysicsCast(thrower.transform.position, thrower.transform.rotation * Vector2.right, 1000, line, 20, layerMask, rb.mass, 1.0f);

                // Throw: gravity comes back, a force of 1000 is pushed along the object's own x
                // axis, its colliders are switched back on, and it is let go.
                if (Input.GetButtonDown("Fire1")) {
                    rb.gravityScale = 1f;
                    rb.AddRelativeForce(new Vector2(1000, 0));
                    foreach (Collider2D collider in thrower.GetComponents<Collider2D>()) {
                        collider.enabled = true;
                    }
                    thrower = null;
                }

            } else {
                Destroy(laser);
                laser = null;
            }

        } else {
            // Runs only when nothing is in reach to grab and nothing is carried.
            anim.SetBool("Holding", false);
        }





        // Healing (only works when cooldown is over).
        if (Input.GetButtonDown("Fire1") && GameManager.control.health < 100 && GameManager.control.healAmmo > 0 && equipped == 2 && delay + 0.5f < Time.time) {

            anim.SetTrigger("Use");
            GameManager.control.health += 50;
            GameManager.control.healAmmo -= 1;
            delay = Time.time;

        }

        // Shokeing (aim taht gun!).
        if (Input.GetButton("Aim") && equipped == 1) {

            items[1].SetActive(true);
            anim.SetBool("Aiming", true);

            // Arm rotation
            Debug.DrawLine(arms.transform.position, (Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1))));
            // Vertical distance is taken from the arms plus aimOffsetY, horizontal from the
            // player's x.
            float angleRad = Mathf.Atan2((Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1))).y - arms.transform.position.y - aimOffsetY, Camera.main.transform.GetChild(0).GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Input.mousePosition.x * mouseMultiplier, Input.mousePosition.y * mouseMultiplier, 1)).x - transform.position.x);
            float angle = Mathf.Rad2Deg * angleRad;
            // Moves a fraction (0.2) of the way from last frame's rotation toward the target each
            // frame, so the arm eases toward the cursor rather than snapping.
            arms.transform.rotation = Quaternion.Lerp(lastRot, Quaternion.Euler(0, 0, angle), 0.2f);
            lastRot = arms.transform.rotation;
            Vector3 scale = arms.transform.localScale;
            scale.x = transform.localScale.x;
            scale.y = transform.localScale.x;
            arms.transform.localScale = scale;
            Cursor.visible = false;
            Debug.DrawRay(shot.transform.position, Quaternion.Euler(0, 0, angle) * Vector2.right * 20, Color.white);
            // Semi-automatic guns fire on each press, automatic ones every frame the button is
            // held once the cooldown passes. Each Fire call uses one clip round, whatever
            // gun.bulletAmount is.
            if (Input.GetButtonDown("Fire1") && GameManager.control.ammoInClip > 0 && delay < Time.time && gun.type == Gun.GunType.SemiAutomatic) {

                Fire();
                GameManager.control.ammoInClip -= 1;
                delay = Time.time + gun.delay;

            } else if (Input.GetButton("Fire1") && GameManager.control.ammoInClip > 0 && delay < Time.time && gun.type == Gun.GunType.Automatic) {

                Fire();
                GameManager.control.ammoInClip -= 1;
                delay = Time.time + gun.delay;

            } else if (Input.GetButtonDown("Fire1") && delay < Time.time) {
                
                PlaySound(gun.noAmmoSound);
                delay = Time.time + gun.delay;

            }

        } else {

            // When not aiming the gun, the arms, cursor, gun model and Aiming flag are reset every
            // frame.
            arms.transform.rotation = Quaternion.Euler(0, 0, 0);
            Vector3 scale = arms.transform.localScale;
            scale.x = 1;
            scale.y = 1;
            arms.transform.localScale = scale;
            items[1].SetActive(false);
            Cursor.visible = true;
            anim.SetBool("Aiming", false);

        }

        // Hitting (must have softpipe).
        if (Input.GetButtonDown("Fire1") && equipped == 3 && delay < Time.time) {

            Hit();
            delay = Time.time + 0.5f;

        }

        // Reloading (reload button AND with a gun).
        if (Input.GetButtonDown("Reload") && delay < Time.time && equipped == 1) {

            // The coroutine fills the clip after gun.reloadTime, but the cooldown lasts 1.5 times
            // that. A reload time of 2 s gives ammo at 2 s and locks actions until 3 s.
            StartCoroutine(Reload());
            delay = Time.time + gun.reloadTime * 1.5f;

        }

    }

    /// <summary>
    /// While crawling, slot 0 is forced every frame, and the sprite faces the direction of
    /// horizontal velocity; zero velocity keeps the current facing.
    /// </summary>
    void UpdateCrawl() {
        Equip(0);
        if (GetComponent<Rigidbody2D>().velocity.x < 0) {
            Vector3 scale = transform.localScale;
            scale.x = -1;
            transform.localScale = scale;
        } else if (GetComponent<Rigidbody2D>().velocity.x > 0) {
            Vector3 scale = transform.localScale;
            scale.x = 1;
            transform.localScale = scale;
        }

        // Any carried object is dropped in place, with gravity and colliders restored and no throw
        // force.
        if (thrower != null) {

            Rigidbody2D rb = thrower.GetComponent<Rigidbody2D>();
            rb.gravityScale = 1f;
            foreach (Collider2D collider in thrower.GetComponents<Collider2D>()) {
                collider.enabled = true;
            }
            thrower = null;

        }
    }

    // Damage and noise functions (surprisingly not a lot of code here)
    public void Damage(int damage) {

        // At zero or below, GameManager's Die coroutine is started on this component.
        GameManager.control.health -= damage;

        if (GameManager.control.health <= 0) {

            StartCoroutine(GameManager.control.Die());

        }

    }

    public void PlaySound(AudioClip sound) {
        // Random pitch between 0.85 and 1.15 varies repeated sounds, and any sound already playing
        // on slot 2 is replaced.
        audioSources[2].pitch = Random.Range(0.85f, 1.15f);
        audioSources[2].clip = sound;
        audioSources[2].Play();
    }

    public void FootStep() {
        audioSources[1].pitch = Random.Range(0.85f, 1.15f);
        // The default clip comes from the sound manager's current index; a FootstepSoundOverride
        // on the ground within 0.5 units below replaces it with its own id.
        audioSources[1].clip = footstepSounds[SoundManager.sound.soundIndex];
        
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 0.5F, layerMask);
        if (hit.collider != null) {
            if (hit.collider.GetComponent<FootstepSoundOverride>() != null) {
                audioSources[1].clip = footstepSounds[hit.collider.GetComponent<FootstepSoundOverride>().id];
            }
        }
        
        audioSources[1].Play();
        
    }

    // Specific funtions for item pickups

    void Interact(Interactable interaction) {
        // sprites[2] marks the interactable as used, and removing it from interactions stops later
        // presses from firing it again.
        interaction.GetComponent<SpriteRenderer>().sprite = interaction.sprites[2];
        interaction.onInteract.Invoke();
        interactions.Remove(interaction);
        PlaySound(itemSounds[interaction.sound]);
        GameManager.control.Save();
    }
    void Use(Item item) {

        // Ids 0 and 1 add keys, 2 to 4 add ammo or heal charges, and 5 to 11 grant an item and
        // equip it. Gun ids 6, 9, 10 and 11 set the gun index to 0 to 3, adding 16, 18, 24 and 36
        // reserve rounds. The gun index is set before Equip so that Equip loads the new gun from
        // guns.
        if (item.id == 0) {
            GameManager.control.keys += 1;
            GameManager.control.Save();
        } else if (item.id == 1) {
            GameManager.control.specialKeys += 1;
            GameManager.control.Save();
        } else if (item.id == 2) {
            GameManager.control.ammo += 16;
        } else if (item.id == 3) {
            GameManager.control.healAmmo += 1;
        } else if (item.id == 4) {
            GameManager.control.healAmmo += 2;
        } else if (item.id == 5) {
            GameManager.control.hasCandle = true;
            Equip(0);
        } else if (item.id == 6) {
            GameManager.control.gun = 0;
            GameManager.control.ammo += 16;
            Equip(1);
        } else if (item.id == 7) {
            GameManager.control.hasMedkit = true;
            Equip(2);
        } else if (item.id == 8) {
            GameManager.control.hasBat = true;
            Equip(3);
        } else if (item.id == 9) {
            GameManager.control.gun = 1;
            GameManager.control.ammo += 18;
            Equip(1);
        } else if (item.id == 10) {
            GameManager.control.gun = 2;
            GameManager.control.ammo += 24;
            Equip(1);
        } else if (item.id == 11) {
            GameManager.control.gun = 3;
            GameManager.control.ammo += 36;
            Equip(1);
        }

        PlaySound(itemSounds[item.sound]);

        // Floating text with the item's name appears 3 units above the player.
        GameObject gui = GameObject.Instantiate(textPrefab, transform.position + new Vector3(0, 3), transform.rotation);

        gui.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = item.itemName;
        pickups.Remove(item);
        // The item is removed from pickups before it is destroyed, so no stale reference stays in
        // the list.
        DestroyImmediate(item.gameObject);
        GameManager.control.Save();
    }

    void Read(Note note) {
        PlaySound(noteSounds[note.id]);
        Debug.Log("activating note");
        GameManager.control.guiManager.OpenNote(note.title, note.body, note.id);
        GameManager.control.Save();
        notes.Remove(note);
        // sprites[0] is the same sprite OnTriggerExit2D restores, so the note stops looking
        // selected.
        note.GetComponent<SpriteRenderer>().sprite = note.sprites[0];
        Debug.Log("activated note");
    }

    void Fire() {
        // Each pass fires one pellet. Its direction is the arm rotation plus a random offset of up
        // to ±spread × multiplier: spread 2 with multiplier 3 gives up to ±6°.
        for (int i = 0; i < gun.bulletAmount; i++) {

            anim.SetTrigger("Use");
            audioSources[0].pitch = Random.Range(1.0f, 1.1f);

            audioSources[0].clip = gun.shotSound;
            audioSources[0].Play();
            Quaternion spread = arms.transform.rotation;
            spread *= Quaternion.Euler(0, 0, Random.Range(-gun.spread, gun.spread) * spreadMultplier);
            if (spreadMultplier < gun.spread * 3) spreadMultplier += gun.spreadPerShot;

            RaycastHit2D hit = Physics2D.Raycast(shot.transform.position, spread * Vector2.right, gun.range, layerMask);

            // A tracer spawns for every pellet, running from the muzzle to the hit point, or to
            // full range on a miss.
            GameObject shotLaser = GameObject.Instantiate(shotLaserPrefab, shot.transform.position, spread);
            if (hit.collider != null) {
                shotLaser.GetComponent<LineRenderer>().SetPosition(0, shot.transform.position);
                shotLaser.GetComponent<LineRenderer>().SetPosition(1, hit.point);
                if (hit.collider.GetComponent<Rigidbody2D>() != null) {
                    hit.collider.GetComponent<Rigidbody2D>().AddForceAtPosition(spread * Vector2.right * gun.bulletForce, hit.point);
                }

                GameObject.Instantiate(hitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));

                Debug.DrawLine(shot.transform.position, hit.point, Color.green, 2.0f);
                // Reaction depends on the tag of the collider hit. Bosses and Destroyables take
                // 1.25× damage, truncated, so 10 becomes 12.
                if (hit.collider.tag == "Enemy") {
                    hit.collider.GetComponent<Enemy>().Damage(gun.damage);
                    GameObject.Instantiate(enemyHitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));

                } else if (hit.collider.tag == "Boss") {
                    hit.collider.GetComponent<Boss>().Damage((int)(gun.damage * 1.25f));
                    GameObject.Instantiate(enemyHitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));

                } else if (hit.collider.tag == "DeadBoss") {
                    StartCoroutine(hit.collider.GetComponent<DeadBoss>().Die(true));
                    GameObject.Instantiate(enemyHitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));

                } else if (hit.collider.tag == "EnemyBullet") {
                    hit.collider.GetComponent<EnemyBullet>().Die();
                } else if (hit.collider.tag == "Destroyable") {
                    hit.collider.GetComponent<Destroyable>().Damage((int)(gun.damage * 1.25f));
                } else if (hit.collider.tag == "Head") {

                    GameObject.Instantiate(enemyHitPrefab, hit.point, Quaternion.LookRotation(transform.TransformDirection(Vector3.forward), hit.normal));

                    // A head collider's parent is checked for Enemy first, and Boss is used
                    // otherwise. Damage is multiplied by gun.headshotMultiplier and the parent
                    // plays its headshot sound.
                    if (hit.collider.transform.parent.GetComponent<Enemy>() != null) {
                        Debug.Log("Headshot Enemy");
                        hit.collider.gameObject.transform.parent.GetComponent<Enemy>().Damage(gun.damage * gun.headshotMultiplier);
                        hit.collider.gameObject.transform.parent.GetComponent<Enemy>().PlaySound(hit.collider.gameObject.transform.parent.GetComponent<Enemy>().headShotSound);
                    } else {
                        Debug.Log("Headshot Boss");
                        hit.collider.gameObject.transform.parent.GetComponent<Boss>().Damage(gun.damage * gun.headshotMultiplier);
                        hit.collider.gameObject.transform.parent.GetComponent<Boss>().PlaySound(hit.collider.gameObject.transform.parent.GetComponent<Boss>().headShotSound);
                    }
                }
            } else {
                shotLaser.GetComponent<LineRenderer>().SetPosition(0, shot.transform.position);
                shotLaser.GetComponent<LineRenderer>().SetPosition(1, shot.transform.position + (spread * Vector2.right * gun.range));
                Debug.DrawRay(shot.transform.position, spread * Vector2.right * gun.range, Color.red, 2.0f);
            }

            // Gunfire noise: every Enemy within 20 units of a point 2 units above the player gets
            // its cooldown set to 600.
            var cols = Physics2D.OverlapCircleAll(transform.position + new Vector3(0, 2, 0), 20);
            foreach (Collider2D col in cols) {
                if (col.GetComponent<Enemy>() != null) {
                    col.GetComponent<Enemy>().cooldown = 600;
                }
            }

            if (gun.bulletPrefab != null) {
                GameObject bullet = GameObject.Instantiate(gun.bulletPrefab, GameManager.control.objectLoader.transform, true);
                bullet.transform.position = items[1].transform.position;
                bullet.transform.rotation = arms.transform.rotation;
                // The spawned object is pushed back along its local x and up along its local y.
                // The upward part is scaled by the arms' y scale, so it flips with facing.
                bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(Random.Range(-75, -125), Random.Range(50, 250) * arms.transform.localScale.y), ForceMode2D.Force);
            }

        }
    }

    IEnumerator Reload() {

        Debug.Log("Reloading");
        PlaySound(gun.reloadSound);
        if (gun.clipPrefab != null) {
            GameObject clip = GameObject.Instantiate(gun.clipPrefab, GameManager.control.objectLoader.transform, true);
            // Drops the clip 0.3 units behind the gun, relative to facing, turned 90° from the
            // arms.
            clip.transform.position = items[1].transform.position + new Vector3(-0.3f * transform.localScale.x, 0);
            clip.transform.rotation = arms.transform.rotation * Quaternion.Euler(0, 0, 90);
            clip.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(Random.Range(75, 125), Random.Range(25, 75)), ForceMode2D.Force);
        }
        yield return new WaitForSeconds(gun.reloadTime);
        // The clip gets the smaller of reserve ammo and gun.ammoPerClip, and that much leaves the
        // reserve. With 40 in reserve and 16 per clip, the clip holds 16 and 24 stay in reserve.
        GameManager.control.ammoInClip = GameManager.control.ammo < gun.ammoPerClip ? GameManager.control.ammo : gun.ammoPerClip;
        GameManager.control.ammo -= GameManager.control.ammoInClip;

    }

    // Item interactions

    void Equip(int id) {
        // Called every frame while crawling, so these Animator and GUI updates repeat then. The
        // gun is reloaded from the saved index so a newly granted gun takes effect here.
        anim.SetInteger("Equipped", id);
        anim.SetInteger("Gun", GameManager.control.gun);
        if (GameManager.control.gun >= 0) gun = guns[GameManager.control.gun];
        equipped = id;
        // Every item is hidden first, so only items[id] is left visible.
        foreach (GameObject item in items) {
            item.SetActive(false);
        }
        GameManager.control.guiManager.UpdateItem(id);
        items[id].SetActive(true);

    }

    void Hit() {
        anim.SetTrigger("Use");
        Quaternion angle = Quaternion.Euler(0, 0, 90);
        // i runs from 0 down to -130 in steps of 5, giving 27 rays. The first ray points straight
        // up (90°). Facing right, the rest fall back to -35°; facing left, they sweep the other
        // way to 215°.
        for (float i = 0f; i > -135f; i -= 5f) {

            RaycastHit2D hit = Physics2D.Raycast(transform.position + new Vector3(0, 1), angle * Vector2.right, 2.0f, layerMask);
            // Each ray acts on its own, so a target crossed by several rays is struck by each of
            // them. An Enemy crossed by 5 rays takes 5 damage, and the hit sound plays 5 times.
            if (hit.collider != null) {
                PlaySound(hitSound);
                if (hit.collider.GetComponent<Rigidbody2D>() != null) {
                    hit.collider.GetComponent<Rigidbody2D>().AddForceAtPosition(angle * Vector2.right * 100, hit.point);
                }
                Debug.DrawLine(transform.position + new Vector3(0, 1), hit.point, Color.green, 1.0f);
                if (hit.collider.GetComponent<Enemy>() != null) {
                    hit.collider.GetComponent<Enemy>().Damage(1);
                } else if (hit.collider.GetComponent<Boss>() != null) {
                    hit.collider.GetComponent<Boss>().Damage(2);
                } else if (hit.collider.GetComponent<DeadBoss>() != null) {
                    StartCoroutine(hit.collider.GetComponent<DeadBoss>().Die(true));
                } else if (hit.collider.GetComponent<EnemyBullet>()) {
                    // An enemy bullet gets its velocity pointed along the player's up at its own
                    // speed, then Die is called on it.
                    hit.collider.GetComponent<EnemyBullet>().rb.velocity = transform.rotation * Vector2.up * hit.collider.GetComponent<EnemyBullet>().speed;
                    hit.collider.GetComponent<EnemyBullet>().Die();
                } else if (hit.collider.GetComponent<Destroyable>() != null) {
                    hit.collider.GetComponent<Destroyable>().Damage(10);
                } else if (hit.collider.tag == "Head") {
                    hit.collider.transform.parent.GetComponent<Enemy>().Damage(3);
                }
            } else {
                Debug.DrawRay(transform.position + new Vector3(0, 1), angle * Vector2.right * 2.0f, Color.red, 1.0f);
            }

            // The angle for the next ray is set after the cast, so the first two rays both use
            // 90°. The cast to int turns the x scale into a ±1 sweep direction.
            angle = Quaternion.Euler(0, 0, 90 + i * (int)transform.localScale.x);

        }


    }

    private void OnTriggerEnter2D(Collider2D collision) {

        // Only the first matching component type is handled for each collider, in this order.
        // sprites[1] is the in-range look that OnTriggerExit2D undoes.
        if (collision.GetComponent<Item>() != null) {

            Item item = collision.GetComponent<Item>();
            pickups.Add(item);
            item.GetComponent<SpriteRenderer>().sprite = item.sprites[1];

        } else if (collision.GetComponent<SoundArea>() != null) {

            SoundArea soundArea = collision.GetComponent<SoundArea>();
            // Sound areas switch the sound manager's clip and move to the area's mixer snapshot
            // over 0.1 s.
            StartCoroutine(SoundManager.sound.UpdateSound(soundArea.clipIndex));
            soundArea.snapshot.TransitionTo(0.1f);

        } else if (collision.GetComponent<Door>() != null) {

            Door door = collision.GetComponent<Door>();
            door.GetComponent<SpriteRenderer>().sprite = door.sprites[1];
            // Only one door is tracked, so entering a second door replaces the first.
            openableDoor = door;

        } else if (collision.GetComponent<Interactable>() != null) {

            Interactable interactable = collision.GetComponent<Interactable>();
            // Disabled interactables are not tracked and their sprite is not changed.
            if (interactable.enabled) {
                interactions.Add(interactable);
                interactable.GetComponent<SpriteRenderer>().sprite = interactable.sprites[1];
            }

        } else if (collision.GetComponent<Throwable>() != null) {

            // Only one throwable is tracked; the most recently entered one wins.
            throwable = collision.GetComponent<Throwable>();
            throwable.GetComponent<SpriteRenderer>().sprite = throwable.sprites[1];

        } else if (collision.GetComponent<Note>() != null) {

            Note note = collision.GetComponent<Note>();
            notes.Add(note);
            note.GetComponent<SpriteRenderer>().sprite = note.sprites[1];
        }

    }

    private void OnTriggerExit2D(Collider2D collision) {

        // Reverses OnTriggerEnter2D for each kind except sound areas, which have no exit handling.
        if (collision.GetComponent<Item>() != null) {

            Item item = collision.GetComponent<Item>();
            pickups.Remove(item);
            item.GetComponent<SpriteRenderer>().sprite = item.sprites[0];

        } else if (collision.GetComponent<Door>() != null) {

            Door door = collision.GetComponent<Door>();
            door.GetComponent<SpriteRenderer>().sprite = door.sprites[0];
            // Cleared on leaving any door, not only the tracked one.
            openableDoor = null;

        } else if (collision.GetComponent<Interactable>()) {

            Interactable interactable = collision.GetComponent<Interactable>();
            interactions.Remove(interactable);
            interactable.GetComponent<SpriteRenderer>().sprite = interactable.sprites[0];

        } else if (collision.GetComponent<Throwable>()) {

            throwable = collision.GetComponent<Throwable>();
            throwable.GetComponent<SpriteRenderer>().sprite = throwable.sprites[0];
            // Cleared on leaving any throwable, after that collider's own sprite is reset.
            throwable = null;

        } else if (collision.GetComponent<Note>()) {

            Note note = collision.GetComponent<Note>();
            notes.Remove(note);
            note.GetComponent<SpriteRenderer>().sprite = note.sprites[0];

        }

    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (collision.collider.GetComponent<Door>() != null) {

            // Bumping into a door faster than 0.5 units per second opens it without pressing
            // "Use".
            if (collision.relativeVelocity.magnitude > 0.5) {
                Door door = collision.collider.GetComponent<Door>();
                door.Open();
            }
        }
        // Impact damage when the vertical relative velocity is over 20. The value is truncated, so
        // 23.7 deals 23 damage.
        if (collision.relativeVelocity.y > 20) {
            Damage((int)collision.relativeVelocity.y);
        }
    }

}
