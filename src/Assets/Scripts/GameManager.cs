/*
 * Keeps one game state that lasts across scenes: the player's stats, lists of live scene objects,
 * and the graphics settings. Scene components add themselves to these lists. Save asks each listed
 * component to append its record to saveData, copies in the player fields, and writes the whole
 * SaveData as JSON. Load reads that JSON back into saveData and the player fields, sets loading,
 * and switches scene, so components in the new scene can see the flag and the stored records. New
 * resets the player and starts the first level; Die slows time briefly and then reloads the last
 * save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.IO;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Player fields as written to the save file; scene holds the scene name that Load later passes to
/// GoToScene.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public int reputation;
    public int health;
    public float playerX;
    public float playerY;
    public float playerZ;
    public int keys;
    public int specialKeys;
    public int ammo;
    public int ammoInClip;
    public int healAmmo;
    public bool hasCandle;
    public bool hasMedkit;
    public bool hasBat;
    public int gun;
    public int bossesKilled;
    public string scene;
}

/// <summary>
/// Position and rotation are kept as separate floats, with rotation as the four quaternion
/// components, so JsonUtility can write them as plain fields.
/// </summary>
[System.Serializable]
public class ItemData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int id;
    public string itemName;
}

[System.Serializable]
public class EnemyData
{
    public float dirX;
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int health;
    public int id;
}

[System.Serializable]
public class BossData
{
    public float dirX;
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int health;
    public int id;
}

/// <summary>
/// ObjectLoader uses index as a child index under its own transform to find this door again after
/// loading.
/// </summary>
[System.Serializable]
public class DoorData
{
    public int id;
    public int index;
    public bool open;
    public bool locked;
    public bool disabled;
    public bool special;
}

/// <summary>
/// index follows the same rule as DoorData: it is a child index under the ObjectLoader's transform.
/// </summary>
[System.Serializable]
public class BlastDoorData
{
    public int index;
    public bool open;
}

[System.Serializable]
public class DestroyableData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int id;
    public int health;
}

[System.Serializable]
public class ThrowableData
{
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public int id;
}

/// <summary>
/// ObjectPos.Save uses instantiated to decide which SaveData list this record goes into.
/// </summary>
[System.Serializable]
public class ObjectData
{
    public int id;
    public int index;
    public float posX;
    public float posY;
    public float posZ;
    public float rotX;
    public float rotY;
    public float rotZ;
    public float rotW;
    public bool instantiated;
}

/// <summary>
/// Root object of Save.ken. Save calls Clear on each list and writes into player, so the lists and
/// player must already exist on the saveData field.
/// </summary>
[System.Serializable]
public class SaveData
{
    public List<EnemyData> enemies;
    public List<BossData> bosses;
    public List<ItemData> items;
    public List<DoorData> doors;
    public List<BlastDoorData> blastDoors;
    public List<DestroyableData> destroyables;
    public List<ThrowableData> throwables;
    public List<ObjectData> objects;
    public List<ObjectData> instantiatedObjects;
    public PlayerData player;
}

/// <summary>
/// Written to Settings.json on quit; the initializers are the values that stay in place when no
/// settings file exists.
/// </summary>
[System.Serializable]
public class SettingData
{
    //Graphics
    public float ambientBrightness = 0f;
    public int pixelLightCount = 15;
    public bool dithering = true;
    public bool vignette = true;
    public bool bloom = true;
    
}

// ------------------------------------------------------------------------- //
public class GameManager : MonoBehaviour
{
    // ---------------------------------------------------------------------------------------- //
    [Header("References")]
    public static GameManager control;
    /// <summary>
    /// Save reads the position from this object's transform, so it must be assigned whenever Save
    /// runs.
    /// </summary>
    public GameObject player;
    public GameGuiManager guiManager;
    public EnvironmentLoader environmentLoader;
    public ObjectLoader objectLoader;

    // ---------------------------------------------------------------------------------------- //
    [Header("Other")]
    public UnityEvent onDie;

    // ---------------------------------------------------------------------------------------- //
    [Header("Player Data")]
    public Vector3 playerPos = new Vector3(0, 0, 0);
    public int reputation;
    public int health;
    public int ammo = 0;
    public int ammoInClip = 0;
    public int healAmmo = 0;
    public bool hasCandle = false;
    public bool hasMedkit = false;
    public bool hasBat = false;
    public int keys = 0;
    public int specialKeys = 0;
    public int bossesKilled = 0;
    /// <summary>
    /// GoToScene sets this to the scene being loaded, and Save sets it from the active scene.
    /// </summary>
    public string currentScene;

    // ---------------------------------------------------------------------------------------- //
    [Header("Prefabs")]
    public List<GameObject> itemPrefabs;
    public List<GameObject> enemyPrefabs;
    public List<GameObject> bossPrefabs;
    public List<GameObject> destroyablePrefabs;
    public List<GameObject> throwablePrefabs;
    public List<GameObject> objectPrefabs;

    // ---------------------------------------------------------------------------------------- //
    [Header("Save Data")]
    public SaveData saveData;
    /// <summary>
    /// Scene components fill these lists themselves; entries for destroyed objects stay in a list
    /// until Save removes them.
    /// </summary>
    public List<Enemy> enemies;
    public List<Item> items;
    public List<Boss> bosses;
    public List<Door> doors;
    public List<BlastDoor> blastDoors;
    public List<Destroyable> destroyables;
    public List<ObjectPos> objects;
    public List<Throwable> throwables;

    // ---------------------------------------------------------------------------------------- //
    [Header("Scene Load Data")]
    public bool loading = false;
    /// <summary>
    /// New sets this to -1, and it is saved and restored along with the other player fields.
    /// </summary>
    public int gun = -1;

    // ---------------------------------------------------------------------------------------- //
    [Header("Settings")]
    public SettingData settings = new SettingData();
    /// <summary>
    /// OnLevelWasLoaded reads this when build index 0 loads; New, Load and GoToScene all set it.
    /// </summary>
    public bool skipMenuAnimation = false;

    // ---------------------------------------------------------------------------------------- //

    private void Awake()
    {
        // The first instance becomes the shared one and survives scene loads. A copy that arrives
        // with a reloaded scene destroys itself and returns before LoadSettings, so only the
        // surviving instance reads the settings.
        if (control == null)
        {
            control = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (control != this)
        {
            Destroy(this.gameObject);
            return;
        }

        LoadSettings();
    }

    /// <summary>
    /// Clearing loading here lets scene items and objects keep their authored state instead of
    /// destroying themselves.
    /// </summary>
    public void New()
    {
        skipMenuAnimation = true;
        loading = false;
        bossesKilled = 0;
        reputation = 0;
        health = 100;
        keys = 0;
        specialKeys = 0;
        ammo = 0;
        ammoInClip = 0;
        healAmmo = 0;
        hasCandle = false;
        gun = -1;
        hasMedkit = false;
        hasBat = false;
        playerPos = new Vector3(0, 0, 0);

        StartCoroutine(GoToScene("LEVEL 1"));
    }

    /// <summary>
    /// Each block clears its SaveData list first, because each component's Save appends its own
    /// record; without the Clear, every save would add duplicates.
    /// </summary>
    public void Save()
    {
        //Save item data
        saveData.items.Clear();
        // Destroyed Unity objects compare equal to null, so such entries are removed in place and
        // i steps back to recheck the slot. For [A, null, B], removing at i = 1 gives [A, B]; i
        // becomes 0 and then 1, so B is still saved.
        for(int i = 0; i < items.Count; i++)
        {
            if (items[i] != null)
            {
                items[i].Save();
            }
            else
            {
                items.Remove(items[i]);
                i--;
            }
        }
        Debug.Log("Saved Item Data");

        //Save enemy data
        saveData.enemies.Clear();
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null)
            {
                enemies[i].Save();
            }
            else
            {
                enemies.Remove(enemies[i]);
                i--;
            }
        }
        Debug.Log("Saved Enemy Data");

        //Save boss data
        saveData.bosses.Clear();
        for (int i = 0; i < bosses.Count; i++)
        {
            if (bosses[i] != null)
            {
                bosses[i].Save();
            }
            else
            {
                bosses.Remove(bosses[i]);
                i--;
            }
        }
        Debug.Log("Saved Boss Data");

        //Save door data
        saveData.doors.Clear();
        for (int i = 0; i < doors.Count; i++)
        {
            if (doors[i] != null)
            {
                doors[i].Save();
            }
            else
            {
                doors.Remove(doors[i]);
                i--;
            }
        }
        Debug.Log("Saved Door Data");

        //Save throwable data
        saveData.throwables.Clear();
        for (int i = 0; i < throwables.Count; i++)
        {
            if (throwables[i] != null)
            {
                throwables[i].Save();
            }
            else
            {
                throwables.Remove(throwables[i]);
                i--;
            }
        }
        Debug.Log("Saved Throwable Data");

        //Save object data
        saveData.objects.Clear();
        // ObjectPos.Save writes into one of these two lists depending on its instantiated flag, so
        // both lists are cleared.
        saveData.instantiatedObjects.Clear();
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i] != null)
            {
                objects[i].Save();
            }
            else
            {
                objects.Remove(objects[i]);
                i--;
            }
        }
        Debug.Log("Saved Miscellaneous Object Data");

        //Save destroyable data
        saveData.destroyables.Clear();
        for (int i = 0; i < destroyables.Count; i++)
        {
            if (destroyables[i] != null)
            {
                destroyables[i].Save();
            }
            else
            {
                destroyables.Remove(destroyables[i]);
                i--;
            }
        }
        Debug.Log("Saved Destroyable Data");


        //Save blast door data
        saveData.blastDoors.Clear();
        for (int i = 0; i < blastDoors.Count; i++)
        {
            if (blastDoors[i] != null)
            {
                blastDoors[i].Save();
            }
            else
            {
                blastDoors.Remove(blastDoors[i]);
                i--;
            }
        }
        Debug.Log("Saved Destroyable Data");

        //Save player data
        currentScene = SceneManager.GetActiveScene().name;
        saveData.player.reputation = reputation;
        saveData.player.bossesKilled = bossesKilled;
        saveData.player.health = health;
        // The saved position comes from the player object's transform, not from playerPos.
        saveData.player.playerX = player.transform.position.x;
        saveData.player.playerY = player.transform.position.y;
        saveData.player.playerZ = player.transform.position.z;
        saveData.player.ammo = ammo;
        saveData.player.ammoInClip = ammoInClip;
        saveData.player.healAmmo = healAmmo;
        saveData.player.hasCandle = hasCandle;
        saveData.player.hasMedkit = hasMedkit;
        saveData.player.hasBat = hasBat;
        saveData.player.gun = gun;
        saveData.player.keys = keys;
        saveData.player.scene = currentScene;
        saveData.player.specialKeys = specialKeys;
        Debug.Log("Saved Player Data");

        //Time to start converting this garbage into a usable file
        File.WriteAllText(Application.persistentDataPath + "/Save.ken", JsonUtility.ToJson(saveData));
        Debug.Log("Finished Saving Data");
    }

    /// <summary>
    /// When no save file exists, this starts a new game instead.
    /// </summary>
    public void Load()
    {
        if (File.Exists(Application.persistentDataPath + "/Save.ken"))
        {
            // loading stays set while the next scene starts, so Item, ObjectPos and ObjectLoader
            // there act as for a restore.
            loading = true;
            skipMenuAnimation = true;
            SaveData data = JsonUtility.FromJson<SaveData>(File.ReadAllText(Application.persistentDataPath + "/Save.ken"));
            // saveData is replaced as a whole, so ObjectLoader in the next scene reads the loaded
            // records.
            saveData = data;
            reputation = data.player.reputation;
            bossesKilled = data.player.bossesKilled;
            health = data.player.health;
            keys = data.player.keys;
            specialKeys = data.player.specialKeys;
            ammo = data.player.ammo;
            ammoInClip = data.player.ammoInClip;
            healAmmo = data.player.healAmmo;
            hasCandle = data.player.hasCandle;
            gun = data.player.gun;
            hasMedkit = data.player.hasMedkit;
            hasBat = data.player.hasBat;

            // Only playerPos is set here; this method does not move the player object.
            playerPos = new Vector3(data.player.playerX, data.player.playerY, data.player.playerZ);
            Debug.Log("Loaded last saved game");
            StartCoroutine(GoToScene(data.player.scene));
        }
        else
        {
            New();
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// timeScale is reset to 1 first, which undoes the 0.3 that Die sets.
    /// </summary>
    public IEnumerator GoToScene(string scene)
    {
        currentScene = scene;
        skipMenuAnimation = true;
        Time.timeScale = 1;
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);

        // Without guiManager the coroutine doesn't wait for the load and logs right away.
        if (guiManager != null)
        {
            while (!async.isDone)
            {
                // Unity reports at most 0.9 until the scene activates, so dividing by 0.9 maps
                // that to a full bar: 0.45 shows as 0.5, and 0.9 shows as 1.
                float progress = Mathf.Clamp01(async.progress / 0.9f);
                guiManager.UpdateProgress(progress);
                yield return null;
            }
        }

        Debug.Log("Going to scene: " + scene);
    }

    /// <summary>
    /// Runs after each scene load. For build index 0 with skipMenuAnimation set, the main camera's
    /// Animator gets Skip = true, so that camera must have an Animator.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (level == 0)
        {
            if (skipMenuAnimation)
            {
                Camera.main.GetComponent<Animator>().SetBool("Skip", true);
            }
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so at timeScale 0.3 the 0.5 s wait lasts about 1.67 real
    /// seconds before the last save is reloaded.
    /// </summary>
    public IEnumerator Die()
    {
        onDie.Invoke();
        Time.timeScale = 0.3f;

        yield return new WaitForSeconds(0.5f);
        
        Load();
    }

    /// <summary>
    /// Settings are written here on quit, not at the moment they change.
    /// </summary>
    public void OnApplicationQuit()
    {
        SaveSettings();
    }

    private void SaveSettings()
    {
        File.WriteAllText(Application.persistentDataPath + "/Settings.json", JsonUtility.ToJson(settings));
    }

    /// <summary>
    /// With no settings file, the field keeps the SettingData defaults.
    /// </summary>
    private void LoadSettings()
    {
        if (File.Exists(Application.persistentDataPath + "/Settings.json"))
            settings = JsonUtility.FromJson<SettingData>(File.ReadAllText(Application.persistentDataPath + "/Settings.json"));
    }
}
