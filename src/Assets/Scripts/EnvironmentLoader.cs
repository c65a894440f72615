/*
 * Rebuilds a saved level by spawning every stored item, enemy, boss, throwable, destroyable and
 * spawned object from GameManager.control.saveData. On Start the component registers itself on
 * GameManager.control. Only when the loading flag is set does it run LoadScene. LoadScene walks
 * the six saved lists in a fixed order and picks each prefab from the matching prefab list by its
 * stored id. It restores position, rotation and any saved health, parents each copy under this
 * object, and clears the loading flag at the end.
 */
using UnityEngine;

public class EnvironmentLoader : MonoBehaviour
{
	void Start()
	{
		// Registration happens whether or not a load runs, so other scripts can reach this loader
		// through GameManager.control either way.
		GameManager.control.environmentLoader = this;
		if (GameManager.control.loading)
		{
			LoadScene();
		}
	}
	public void LoadScene()
	{
		// One flag is shared by all six loops. It is set false at the start of each iteration and
		// back to true only after the whole body has run, so an error is logged at the top of the
		// next iteration if the previous one left it false.
		bool dontThrowError = true;
		foreach (ItemData data in GameManager.control.saveData.items)
        {
            if(!dontThrowError)
            {
                Debug.LogError("ERROR WHEN LOADING ITEM DATA");
            }
            dontThrowError = false;
			// The stored id is an index into itemPrefabs, so it must lie within that list; the
			// same holds for each prefab list used below.
			GameObject obj = Instantiate(GameManager.control.itemPrefabs[data.id]);
			obj.transform.position = new Vector3(data.posX, data.posY, data.posZ);
			// Rotation is rebuilt from the four raw quaternion components in x, y, z, w order, not
			// from Euler angles.
			obj.transform.rotation = new Quaternion(data.rotX, data.rotY,data.rotZ,data.rotW);
			obj.GetComponent<Item>().itemName = data.itemName;
			// Parenting every spawned object under this loader keeps the restored scene grouped
			// beneath one transform.
			obj.transform.SetParent(this.transform);
            dontThrowError = true;
        }
		Debug.Log("Loaded Items");

        foreach (EnemyData data in GameManager.control.saveData.enemies)
        {
            if(!dontThrowError)
            {
                Debug.LogError("ERROR WHEN LOADING ENEMY DATA");
            }
            dontThrowError = false;
            GameObject obj = Instantiate(GameManager.control.enemyPrefabs[data.id]);
            obj.GetComponent<Enemy>().health = data.health;
            // Only the x scale comes from the saved dirX, so a value of -1 mirrors the enemy
            // horizontally while y and z stay at 1.
            obj.transform.localScale = new Vector3(data.dirX,1,1);
			obj.transform.position = new Vector3(data.posX, data.posY, data.posZ);
			obj.transform.rotation = new Quaternion(data.rotX, data.rotY,data.rotZ,data.rotW);
			obj.transform.SetParent(this.transform);
            dontThrowError = true;
        }
		Debug.Log("Loaded Enemies");
		
		foreach (BossData data in GameManager.control.saveData.bosses)
        {
            if(!dontThrowError)
            {
                Debug.LogError("ERROR WHEN LOADING BOSS DATA");
            }
            dontThrowError = false;
            // Bosses restore health like enemies but keep their prefab scale.
            GameObject obj = Instantiate(GameManager.control.bossPrefabs[data.id]);
            obj.GetComponent<Boss>().health = data.health;
			obj.transform.position = new Vector3(data.posX, data.posY, data.posZ);
			obj.transform.rotation = new Quaternion(data.rotX, data.rotY,data.rotZ,data.rotW);
			obj.transform.SetParent(this.transform);
            dontThrowError = true;
        }
		Debug.Log("Loaded Bosses");

        foreach (ThrowableData data in GameManager.control.saveData.throwables)
        {
            if(!dontThrowError)
            {
                Debug.LogError("ERROR WHEN LOADING THROWABLE DATA");
            }
            dontThrowError = false;
            GameObject obj = Instantiate(GameManager.control.throwablePrefabs[data.id]);
			obj.transform.position = new Vector3(data.posX, data.posY, data.posZ);
			obj.transform.rotation = new Quaternion(data.rotX, data.rotY,data.rotZ,data.rotW);
			obj.transform.SetParent(this.transform);
            dontThrowError = true;
        }
		Debug.Log("Loaded Throwables");

        foreach (DestroyableData data in GameManager.control.saveData.destroyables)
        {
            if(!dontThrowError)
            {
                Debug.LogError("ERROR WHEN LOADING DESTROYABLE DATA");
            }
            dontThrowError = false;
            GameObject obj = Instantiate(GameManager.control.destroyablePrefabs[data.id]);
			obj.transform.position = new Vector3(data.posX, data.posY, data.posZ);
			obj.transform.rotation = new Quaternion(data.rotX, data.rotY,data.rotZ,data.rotW);
            obj.GetComponent<Destroyable>().health = data.health;
			obj.transform.SetParent(this.transform);
            dontThrowError = true;
        }
		Debug.Log("Loaded Destroyables");

        foreach (ObjectData data in GameManager.control.saveData.instantiatedObjects)
        {
            if(!dontThrowError)
            {
                Debug.LogError("ERROR WHEN LOADING INSTANTIATED DATA");
            }
            dontThrowError = false;
            GameObject obj = Instantiate(GameManager.control.objectPrefabs[data.id]);
			obj.transform.position = new Vector3(data.posX, data.posY, data.posZ);
			obj.transform.rotation = new Quaternion(data.rotX, data.rotY,data.rotZ,data.rotW);
			obj.transform.SetParent(this.transform);
            dontThrowError = true;
        }
		Debug.Log("Loaded Instantiated Objects");

		// Clearing the flag marks the load as done, so a later Start that checks it will not spawn
		// the saved objects again.
		GameManager.control.loading = false;
	}
}
