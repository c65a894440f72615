/*
 * Moves the body sideways from the Horizontal axis each frame, at crawlSpeed while Crouch is held,
 * keeps the vertical velocity that physics gives, turns the body to face the move direction and
 * passes the horizontal speed to the Animator's Speed float.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class CharacterController2D : MonoBehaviour {
    public float speed = 8f;
    public float crawlSpeed = 3f;
    public bool crawling;

    Rigidbody2D rb;
    Animator anim;

    private void Awake() {
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
    }

    private void Update() {
        float move = Input.GetAxis("Horizontal");
        crawling = Input.GetButton("Crouch");

        rb.velocity = new Vector2(move * (crawling ? crawlSpeed : speed), rb.velocity.y);

        if (!crawling && move != 0) {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Sign(move);
            transform.localScale = scale;
        }

        anim.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
    }
}
