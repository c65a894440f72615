/*
 * Runs a 2D enemy that, once it sees the player or has been alerted, faces the player, pushes
 * itself toward them with physics forces and picks random attacks from its list. At range it may
 * fire a bullet aimed at the player; within melee distance it raycasts ahead for a hit. A
 * per-frame counter, cooldown, keeps it chasing after sight is lost, and a sighting sets the
 * counter on nearby enemies too. Damage lowers health and updates the HealthBar, and Save appends
 * position, rotation, health and facing to the GameManager save data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Code indexes three AudioSource components: one from GetComponent for PlaySound, index 1 whose
/// pitch is randomized in Start and stopped on death, and index 2 for footsteps.
/// </summary>
[RequireComponent(typeof(HealthBar))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]

public class Enemy : MonoBehaviour
{
	private Animator anim;
	public int health = 50;
	public Vector2 speed = new Vector2(5, 0);
	public float detectionRange;
	public LayerMask layerMask;
	public LayerMask coverMask;
	public int damage;
	/// <summary>
	/// Time stamp that the next attack must wait past; set to Time.time plus the chosen attack's
	/// delayAmount.
	/// </summary>
	private float attackDelay;
	public int id;
	public Transform shot;
	public List<EnemyAttack> attacks;
	public GameObject bulletPrefab;
	private AudioSource audioSource;
	public AudioClip deathSound;
	public AudioClip hurtSound;
	public AudioClip headShotSound;
	private Rigidbody2D rb;
	public List<AudioClip> footstepSounds;
	private EnemyData data = new EnemyData();
    private bool dead;
    public Vector3 raycastOffset = new Vector3(0,2,0);
    private Vector3 direction;
    /// <summary>
    /// Set to -1 by the Attack coroutine, which reverses the movement force while the attack runs.
    /// </summary>
    private float speedMult = 1;
    public float FOV = 45;
    /// <summary>
    /// Counted in frames, not seconds; positive keeps the enemy chasing, negative freezes it until
    /// counted back up to zero.
    /// </summary>
    public int cooldown;

	void Start()
	{
		// While GameManager reports loading, the enemy destroys itself instead of registering in
		// the enemies list.
		if(GameManager.control.loading)
        {
            Destroy(this.gameObject);
        } else
        {
            // Initial facing follows the sign of localScale.x, so a scale of -1 starts the enemy
            // looking left.
            direction = Vector2.right * transform.localScale.x;
            GameManager.control.enemies.Add(this);
            audioSource = GetComponent<AudioSource>();
            rb = GetComponent<Rigidbody2D>();
            anim = GetComponent<Animator>();
            GetComponents<AudioSource>()[1].pitch = UnityEngine.Random.Range(0.5f, 1.5f);
            anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
        }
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
        data.dirX = direction.x;
        GameManager.control.saveData.enemies.Add(data);
	}
	void Update()
	{
		if(health > 0 && cooldown >= 0)
		{
             // Any one of three conditions engages: direct sight, remaining alert frames, or the
             // player within 3 units.
             if(CanSeePlayer() || cooldown > 0 || Vector2.Distance(transform.position, GameManager.control.player.transform.position) < 3)
            {
                if(GameManager.control.player.transform.position.x > transform.position.x)
                {
                    direction = Vector2.right;
                    transform.localScale = new Vector3(1, 1, 1);
                } else
                {
                    direction = Vector2.left;
                    transform.localScale = new Vector3(-1, 1, 1);
                }
                // Starting from the current velocity means that in melee range the force applied
                // is -rb.velocity, which brakes the enemy.
                Vector2 targetVelocity = rb.velocity;
                if(Vector2.Distance(transform.position, GameManager.control.player.transform.position) > 2)
                {
                    // Projectiles need an extra 3 seconds past attackDelay, so shots are at least
                    // delayAmount + 3 seconds apart.
                    if(attackDelay + 3 < Time.time)
                    {
                        // If the random pick is a melee attack nothing fires and attackDelay is
                        // unchanged, so a new pick is tried next frame.
                        EnemyAttack randAttack = attacks[UnityEngine.Random.Range(0,attacks.Count)];
                        if(randAttack.type == AttackType.Projectile)
                        {
                            StartCoroutine(Attack(randAttack));
                            attackDelay = Time.time + randAttack.delayAmount;
                        }
                    }
                    // Example facing right: scale.x 1, speed.x 5 gives -5, and
                    // AddForce(-targetVelocity) pushes +5 toward the player; speedMult -1 during a
                    // projectile wind-up turns that into a push away.
                    targetVelocity.x = transform.localScale.x * -speed.x * speedMult;
                    targetVelocity.y = transform.localScale.y * -speed.y * speedMult;
                } else
                {
                    // The Exists check guarantees the retry loop below can find a melee attack and
                    // will end.
                    if(attackDelay < Time.time && attacks.Exists(a => a.type == AttackType.Melee))
                    {
                        EnemyAttack randAttack = attacks[UnityEngine.Random.Range(0,attacks.Count)];
                        while(randAttack.type != AttackType.Melee)
                        {
                           randAttack = attacks[UnityEngine.Random.Range(0,attacks.Count)]; 
                        }
                        StartCoroutine(Attack(randAttack));
                        attackDelay = Time.time + randAttack.delayAmount;
                    }
                }
                anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
                rb.AddForce(-targetVelocity);
            }
            
            // Counts alert frames down; sight of the player resets it through CanSeePlayer.
            if(cooldown > 0)
            {
                cooldown--;
            }
		} else
		{
            // Dead enemies no longer run this, since Die removes the component; only a negative
            // cooldown reaches here.
            if(health > 0)
            {
                cooldown += 1;
            }
			
			return;
		}
	}
	public enum AttackType
	{
		Projectile, Melee
	};
	IEnumerator Attack(EnemyAttack attack)
	{
		// A melee attack never yields, so speedMult is back to 1 within the same frame; only the
		// projectile branch keeps it at -1 for half a second.
		speedMult = -1;

		if (attack.type == AttackType.Melee)
		{
			anim.SetTrigger("Attack");
			// Melee reach is 2.5 units from the raised eye point, along the current facing.
			RaycastHit2D hit = Physics2D.Raycast(transform.position + raycastOffset, direction, 2.5f, layerMask);
			if (hit.collider != null)
			{
				Debug.DrawLine(transform.position + raycastOffset, hit.point, Color.green, attack.delayAmount);
				if (hit.collider.tag == "Player")
				{
					if (attackDelay < Time.time)
					{
						Debug.Log("Somthing has hit the player!");
						hit.collider.GetComponent<Player2D>().Damage(damage);
					}
				}
			}
			else
			{
				Debug.DrawRay(transform.position + raycastOffset, direction, Color.red, attack.delayAmount);
			}
		}
		else if (attack.type == AttackType.Projectile)
		{
			anim.SetTrigger("Launch");
			// Delay between the launch animation and the bullet spawning.
			yield return new WaitForSeconds(0.5f);
			GameObject shotRef = Instantiate(bulletPrefab, shot.position, Quaternion.identity);
			// Angle from the muzzle to the player, so the bullet's local right axis points at them
			// and the relative impulse below travels that way.
			float AngleRad = Mathf.Atan2(GameManager.control.player.transform.position.y - shot.transform.position.y, GameManager.control.player.transform.position.x - shot.transform.position.x);
			float angle = Mathf.Rad2Deg * AngleRad;
			shotRef.transform.rotation = Quaternion.Euler(0, 0, angle);
			shotRef.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(attack.speed, 0), ForceMode2D.Impulse);
			// Bullet damage scales the enemy's base damage, for example damage 10 with an attack
			// damage of 2 gives 20.
			shotRef.GetComponent<EnemyBullet>().damage = damage * attack.damage;
		}

		speedMult = 1;

		Debug.Log("Enemy Attack");
	}

	public void Damage(int damageAmount)
	{
		PlaySound(hurtSound);
		anim.SetTrigger("Damage");
		health -= damageAmount;
		if (health <= 0)
		{
            if(!dead)
            {
				GetComponent<HealthBar>().healthDisplay = 0;
                Die();
			}
		}
		else
		{
			// The bar shows health as a fraction of 100, so 50 health displays 0.5.
			GetComponent<HealthBar>().healthDisplay = health * 0.01f;
		}
	}

	void Die()
	{
        dead = true;
		PlaySound(deathSound);
		anim.SetTrigger("Die");
		// Silences the second audio source so it does not keep playing after death.
		GetComponents<AudioSource>()[1].Stop();
		foreach (Collider2D col in GetComponents<Collider2D>())
        {
            col.enabled = false;
        }
		foreach (Collider2D col in transform.GetChild(0).GetComponents<Collider2D>())
        {
            col.enabled = false;
        }
        // Destroys only this script component, so the GameObject and its Animator remain to play
        // the death animation.
        Destroy(this);
	}

	bool CanSeePlayer()
	{
        // Aims at a point 0.8 units above the player's origin, from the raised eye point.
        Vector3 dir = (GameManager.control.player.transform.position + new Vector3(0f, 0.8f)) - (transform.position + raycastOffset);
        // The view cone spans FOV in total, half on each side of facing; FOV 45 allows 22.5
        // degrees either way.
        if(Vector3.Angle(dir, direction) <= FOV * 0.5f)
        {
            // The player is only seen when they are the first collider on coverMask within
            // detectionRange, so cover in between blocks sight.
            RaycastHit2D hit = Physics2D.Raycast(transform.position + raycastOffset, dir, detectionRange, coverMask);
		    if (hit.collider != null)
		    {
			    Debug.DrawLine(transform.position + raycastOffset, hit.point, Color.green);
			    if (hit.transform.CompareTag("Player"))
                {
                    // Alerts every Enemy with a collider within 10 units, giving them 600 frames
                    // of pursuit.
                    foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position + new Vector3(0, 2, 0), 10))
                    {
                        if (col.GetComponent<Enemy>() != null)
                        {
                            col.GetComponent<Enemy>().cooldown = 600;
                        }
                    }
					// Set after the loop, so the spotting enemy gets 500 even though the overlap
					// may have given it 600.
					cooldown = 500;
                    return true;
                }
		    }
		    else
		    {
			    Debug.DrawRay(transform.position + raycastOffset, dir, Color.red);
		    }
        }
		return false;
	}

	public void PlaySound(AudioClip sound)
	{
		// Slight random pitch so repeated hurt and death sounds vary.
		audioSource.pitch = UnityEngine.Random.Range(0.8f,1.2f);
		audioSource.clip = sound;
		audioSource.Play();
	}

	public void FootStep()
	{
		GetComponents<AudioSource>()[2].pitch = UnityEngine.Random.Range(0.85f, 1.15f);
		// Default clip comes from the global sound index; a FootstepSoundOverride on the ground
		// within 0.5 units replaces it with its own index into footstepSounds.
		GetComponents<AudioSource>()[2].clip = footstepSounds[SoundManager.sound.soundIndex];
		RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 0.5f, layerMask);
		if (hit.collider != null)
		{
			if (hit.collider.GetComponent<FootstepSoundOverride>() != null)
			{
				GetComponents<AudioSource>()[2].clip = footstepSounds[hit.collider.GetComponent<FootstepSoundOverride>().id];
			}

		}
		GetComponents<AudioSource>()[2].Play();
	}
}

/// <summary>
/// Per-attack settings: type picks the branch, delayAmount sets the wait before the next attack,
/// damage multiplies the enemy's base damage, speed is the bullet's launch impulse.
/// </summary>
[System.Serializable]
public class EnemyAttack
{
    public Enemy.AttackType type;
    public float delayAmount;
    public int damage;
    public float spread;
    public float speed;
    public int id;
    public string name = "Attack";
}
