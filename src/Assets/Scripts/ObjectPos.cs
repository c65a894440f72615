/*
 * Registers a movable object with GameManager and records its transform and child index when the
 * game is saved.
 */
using UnityEngine;

public class ObjectPos : MonoBehaviour
{
    public bool instantiated;
    public int id;
    ObjectData data = new ObjectData();

    void Start()
    {
        // Objects with instantiated set destroy themselves when a saved game loads; the others
        // stay and are repositioned by ObjectLoader.
        if (instantiated && GameManager.control.loading)
        {
            Destroy(this.gameObject);
        }
        else
            GameManager.control.objects.Add(this);
    }

    public void Save()
    {
        data.id = id;
        // ObjectLoader passes this sibling index to GetChild, so it matches only while this object
        // is a direct child of that loader.
        data.index = transform.GetSiblingIndex();
        data.posX = this.transform.position.x;
        data.posY = this.transform.position.y;
        data.posZ = this.transform.position.z;
        data.rotX = this.transform.rotation.x;
        data.rotY = this.transform.rotation.y;
        data.rotZ = this.transform.rotation.z;
        data.rotW = this.transform.rotation.w;
        data.instantiated = instantiated;

        if (instantiated)
        {
            GameManager.control.saveData.instantiatedObjects.Add(data);
        }
        else
        {
            GameManager.control.saveData.objects.Add(data);
        }
        
    }
}
