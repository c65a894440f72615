/*
 * Runs a defeated boss. The camera follows it while it turns to face the player. Die turns off its
 * colliders and can swap its DialogGenerator to a single death line. It then fades the sprite,
 * saves the game, hands the camera back to the player and destroys the object. Die must run as a
 * coroutine, which _Die starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets._2D;

public class DeadBoss : MonoBehaviour
{
    DialogGenerator dialog;

    SpriteRenderer sprite;

    [Multiline]
    public string dieDialog;

    Animator anim;

    void Awake()
    {
        dialog = GetComponent<DialogGenerator>();
        sprite = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        Camera.main.GetComponent<Camera2DFollow>().target = transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Mirrors the whole transform on x so the boss faces the player; the DialogGenerator on
        // this object cancels the flip for its bubble.
        if (GameManager.control.player.transform.position.x > transform.position.x)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    public IEnumerator Die(bool murder = true)
    {
        foreach (Collider2D col in GetComponents<Collider2D>())
        {
            col.enabled = false;
        }

        if (murder)
        {
            anim.SetTrigger("Die");
            transform.parent.GetComponent<Animator>().SetTrigger("Die");
            dialog.StopDialog();
            // Dialog() restarts from dialog, so the current branch becomes the root and is
            // emptied, and the restart plays only dieDialog.
            dialog.dialog = dialog.currentDialog;
            dialog.currentDialog.branches.Clear();
            dialog.currentDialog.dialog.Clear();
            dialog.currentDialog.rep = 0;

            dialog.currentDialog.dialog.Add(dieDialog);
            dialog.dialogNum = 0;

            yield return null;
            dialog.StartDialog();

            GameManager.control.bossesKilled++;
        }

        yield return new WaitForSeconds(2);

        Color color = new Color(1, 1, 1, 1);
        // Alpha falls from 0.5 by 0.025 every 0.1 seconds, about two seconds in all. The first
        // step jumps straight from full opacity to half.
        for (float i = 0.5f; i >= 0; i -= 0.025f)
        {
            color = new Color(1, 1, 1, i);
            sprite.color = color;

            yield return new WaitForSeconds(0.1f);
        }

        Debug.Log("Started save from dying boss");
        GameManager.control.Save();

        Camera.main.GetComponent<Camera2DFollow>().target = GameManager.control.player.transform;

        Destroy(gameObject);
    }

    public void _Die(bool murder = true)
    {
        StartCoroutine(Die(murder));
    }
}
