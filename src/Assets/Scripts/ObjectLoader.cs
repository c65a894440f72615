/*
 * Restores saved door, object and blast-door state onto the current scene after a saved game
 * loads. On Start it registers itself with GameManager and, if loading is set, runs LoadScene.
 * LoadScene finds each record's object as a child of this object by its stored index. The scene's
 * children must therefore be in the same order as when the game was saved.
 */
using UnityEngine;

public class ObjectLoader : MonoBehaviour
{    
    void Start()
    {
        GameManager.control.objectLoader = this;

        if (GameManager.control.loading)
        {
            LoadScene();
        }
    }

    public void LoadScene()
    {
        //Load door data
        bool firstLoop = true;
        for (int i = 0; i < GameManager.control.saveData.doors.Count; i++)
        {
            DoorData data = GameManager.control.saveData.doors[i];

            if (!firstLoop)
            {
                Debug.LogError("ERROR WHEN LOADING DOOR DATA");
            }

            firstLoop = false;

            // GetChild throws if the index is out of range, for example when the scene's children
            // have changed since saving.
            GameObject doorObject = transform.GetChild(data.index).gameObject;
            doorObject.GetComponent<Door>().open = data.open;

            // An open door loses its dark overlay and all its 2D colliders, moves to the
            // Background sorting layer and shows sprites[2]; a closed door keeps its scene state.
            if (doorObject.GetComponent<Door>().open)
            {
                doorObject.GetComponent<Door>().dark.SetActive(false);
                foreach (Collider2D col in doorObject.GetComponents<Collider2D>())
                    col.enabled = false;

                doorObject.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
                doorObject.GetComponent<SpriteRenderer>().sprite = doorObject.GetComponent<Door>().sprites[2];
            }

            doorObject.GetComponent<Door>().locked = data.locked;
            doorObject.GetComponent<Door>().disabled = data.disabled;
            doorObject.GetComponent<Door>().special = data.special;

            firstLoop = true;
        }
        Debug.Log("Loaded Doors");

        //Load object data
        for (int i = 0; i < GameManager.control.saveData.objects.Count; i++)
        {
            ObjectData data = GameManager.control.saveData.objects[i];

            if (!firstLoop)
            {
                Debug.LogError("ERROR WHEN LOADING OBJECT DATA");
            }

            firstLoop = false;
            // Records flagged instantiated are left alone here; only scene-placed objects are
            // moved.
            if (data.instantiated)
            { }
            else
            {
                // Position and rotation are set directly, with the rotation rebuilt from its four
                // stored components.
                GameObject objectObject = transform.GetChild(data.index).gameObject;
                objectObject.transform.position = new Vector3(data.posX, data.posY, data.posZ);
                objectObject.transform.rotation = new Quaternion(data.rotX, data.rotY, data.rotZ, data.rotW);
            }
           

            firstLoop = true;
        }
        Debug.Log("Loaded Other Objects");

        //Load blast door data
        for (int i = 0; i < GameManager.control.saveData.blastDoors.Count; i++)
        {
            BlastDoorData data = GameManager.control.saveData.blastDoors[i];

            if (!firstLoop)
            {
                Debug.LogError("ERROR WHEN LOADING BLAST DOOR DATA");
            }

            firstLoop = false;

            GameObject blastDoorObject = transform.GetChild(data.index).gameObject;
            blastDoorObject.GetComponent<BlastDoor>().open = data.open;

            // Only an open blast door is resized, to its retracted length; a closed one keeps the
            // size it has in the scene.
            if (blastDoorObject.GetComponent<BlastDoor>().open)
            {
                Vector2 newScale = blastDoorObject.GetComponent<SpriteRenderer>().size;
                newScale.y = blastDoorObject.GetComponent<BlastDoor>().open ? blastDoorObject.GetComponent<BlastDoor>().retractedLength : blastDoorObject.GetComponent<BlastDoor>().extendedLength;
                blastDoorObject.GetComponent<SpriteRenderer>().size = newScale;
            }

            

            firstLoop = true;
        }
        Debug.Log("Loaded Blast Doors");
    }
}
