/*
 * Keeps one throwable object in the save system. On Start it destroys itself while
 * GameManager.control is loading a save; otherwise it joins the manager's throwables list. Save
 * copies its position, its raw rotation quaternion components and its id into its data object,
 * then adds that object to the save data's throwables.
 */
using System.Collections.Generic;
using UnityEngine;

public class Throwable : MonoBehaviour {
    public bool heavy;
    public List<Sprite> sprites;
    public int id;

    ThrowableData data = new ThrowableData();

    private void Start() {
        if (GameManager.control.loading) {
            Destroy(gameObject);
        } else {
            GameManager.control.throwables.Add(this);
        }
    }

    public void Save() {
        data.posX = transform.position.x;
        data.posY = transform.position.y;
        data.posZ = transform.position.z;
        data.rotX = transform.rotation.x;
        data.rotY = transform.rotation.y;
        data.rotZ = transform.rotation.z;
        data.rotW = transform.rotation.w;
        data.id = id;

        GameManager.control.saveData.throwables.Add(data);
    }
}
