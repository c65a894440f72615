/*
 * Moves with physics and each fixed step checks for a hit, first with a short ray along its
 * facing, then with a line from its previous position so fast movement cannot skip past a
 * collider. Any hit on layerMask destroys it, and a collider tagged Player also takes its damage.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
	[HideInInspector]
	public Rigidbody2D rb;
	public float height, speed;
	public int damage;
	public LayerMask layerMask;
	private Vector3 lastPos;
	void Awake()
	{
        lastPos = transform.position;
		rb = GetComponent<Rigidbody2D>();
	}

	void FixedUpdate()
	{
		// Looks 0.5 units ahead along the bullet's rotated right axis, which the enemy aims at the
		// player.
		RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.rotation * Vector2.right, 0.5f, layerMask);
		if (hit.collider != null)
		{
			if (hit.collider.tag == "Player")
			{
				hit.collider.GetComponent<Player2D>().Damage(damage);
			}
			Destroy(this.gameObject);
		}
        else 
        {
            // Covers the distance moved since the last step, catching colliders passed through
            // between physics updates.
            hit = Physics2D.Linecast(lastPos,transform.position,layerMask);
            if (hit.collider != null)
			{
				if (hit.collider.tag == "Player")
				{
					hit.collider.GetComponent<Player2D>().Damage(damage);
				}
				Destroy(this.gameObject);
			}
			
        }
		Debug.DrawLine(transform.position, transform.position + transform.rotation * Vector2.right * 0.5f);
		// Stored after the checks so the next step's line starts where this one ended.
		lastPos = transform.position;
	}

	public void Die()
	{
		GetComponent<Animator>().SetTrigger("Die");
	}
}
