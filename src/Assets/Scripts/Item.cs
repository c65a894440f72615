/*
 * Registers a scene item with GameManager so that Save can record its transform, id and name.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Item : MonoBehaviour
{
    //Unity Assignables
    public int id;
    public List<Sprite> sprites;
    public string itemName;
    public int sound;

    ItemData data = new ItemData();

    void Start()
    {
        // While a saved game is loading, the scene's item destroys itself instead of registering,
        // so it is neither shown nor saved.
        if (GameManager.control.loading)
        {
            Destroy(this.gameObject);
        }
        else
        {
            GameManager.control.items.Add(this);
            GetComponent<SpriteRenderer>().sprite = sprites[0];
        }
    }

    /// <summary>
    /// The same data instance is reused and appended once per call; GameManager.Save clears the
    /// list before calling this.
    /// </summary>
    public void Save()
    {
        data.posX = this.transform.position.x;
        data.posY = this.transform.position.y;
        data.posZ = this.transform.position.z;
        data.rotX = this.transform.rotation.x;
        data.rotY = this.transform.rotation.y;
        data.rotZ = this.transform.rotation.z;
        data.rotW = this.transform.rotation.w;
        data.id = id;
        data.itemName = itemName;
        GameManager.control.saveData.items.Add(data);
    }
}
