/*
 * Door that adds itself to the GameManager list on Start and writes its sibling index and open
 * flag to the save data. Interact toggles an optional component, sets the sprite height, flips the
 * open flag and plays a sound.
 */
using UnityEngine;

public class BlastDoor : MonoBehaviour {
    SpriteRenderer spriteRenderer;
    BlastDoorData data = new BlastDoorData();

    public float retractedLength;
    public float extendedLength;
    public bool open = false;

    public LayerMask mask;

    public MonoBehaviour disable;

    private void Start() {
        spriteRenderer = GetComponent<SpriteRenderer>();

        GameManager.control.blastDoors.Add(this);
    }

    public void Save() {
        data.index = transform.GetSiblingIndex();
        data.open = open;

        GameManager.control.saveData.blastDoors.Add(data);
    }

    public void Interact() {

        if (disable != null) {
            disable.enabled = !disable.enabled;
        }


        Vector2 size = spriteRenderer.size;

        // The length is chosen from the state before the toggle: a closed door gets
        // retractedLength.
        size.y = !open ? retractedLength : extendedLength;

        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, size.y, mask);

        // A hit on the mask layers within that length shortens the sprite to the gap between them:
        // a door at y 5 with a hit at y 2 gets height 3.
        if (hit.collider != null) {
            size.y = transform.position.y - hit.point.y;
        }

        spriteRenderer.size = size;

        open = !open;

        GetComponent<AudioSource>().Play();
    }
}
