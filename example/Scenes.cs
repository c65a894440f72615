// The scenes MainMenu, LEVEL 1 and LEVEL 2 and the prefab assets, as Unity's scene and prefab files would
// hold them: every script placed and wired as its code expects. Art and sounds are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets._2D;

/// <summary>
/// Builds every prefab once into static fields, then lays out each scene from them; the scene
/// builders read those fields, so Prefabs must have run before any scene is built.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer indices, used in masks by shifting, e.g. (1 &lt;&lt; PlayerLayer) | (1 &lt;&lt;
    /// Ground) = 512 | 256 = 768; layer 2 is Unity's built-in Ignore Raycast layer, used here for
    /// pickups, triggers and areas.
    /// </summary>
    public const int IgnoreRaycast = 2, Ground = 8, PlayerLayer = 9, EnemyLayer = 10, BulletLayer = 11;
    /// <summary>
    /// Maps a click name to its owning object and an action that takes a string value; Click
    /// overwrites an existing name, and Register, MainMenu and LevelBase empty the map so only the
    /// current scene's clicks remain.
    /// </summary>
    public static readonly Dictionary<string, (GameObject owner, Action<string> act)> clicks = new Dictionary<string, (GameObject, Action<string>)>();
    static PostProcessingProfile profile;
    static AudioMixer mixer;
    static PhysicsMaterial2D character;
    static GameObject health, popup, trajectory, shotLaser, hitEffect, enemyHit, explosion, summon, beam, casing, magazine, enemyBullet, speechBubble, deadBoss;
    static List<GameObject> items, enemies, bosses, destroyables, throwables, objects, pieces;

    public static void Register()
    {
        clicks.Clear();
        new Shader("Unlit/Texture"); new Shader("Hidden/Post FX/Uber Shader"); new Shader("Hidden/Post FX/Bloom"); new Shader("Hidden/MotionVectors");
        Engine.Build(Prefabs);
        SceneManager.AddScene("MainMenu", MainMenu);
        SceneManager.AddScene("LEVEL 1", Level1);
        SceneManager.AddScene("LEVEL 2", Level2);
    }

    public static IEnumerable<GameObject> Live() => Engine.SceneObjects();
    /// <summary>
    /// Active objects sort before inactive ones, and OrderBy is stable, so ties keep scene order;
    /// no match gives null.
    /// </summary>
    public static GameObject Find(string name) => Live().Where(o => o.name == name).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault();

    // ---------------------------------------------------------------- helpers

    static GameObject Obj(string name, float x, float y, Transform parent = null, int layer = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { layer = layer, tag = tag };
        // Parented without keeping world position, so x and y are local to the parent, and z is
        // always 0.
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static T Add<T>(GameObject g, Action<T> set = null) where T : Component
    {
        // Reuses a component of type T already on the object, except AudioSource and
        // BoxCollider2D, which are always added anew so one object can carry several: the enemy's
        // two sources, a door's solid and trigger boxes, a throwable's body and pickup boxes.
        T c = g.GetComponent<T>() is T have && !(have is AudioSource) && !(have is BoxCollider2D) ? have : g.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    /// <summary>
    /// A new box on every call; an oy of h / 2 puts its bottom edge at the origin, e.g. Box(player,
    /// 1, 2.5f, false, 1.25f) spans y 0 to 2.5.
    /// </summary>
    static BoxCollider2D Box(GameObject g, float w, float h, bool trigger = false, float oy = 0) =>
        Add<BoxCollider2D>(g, b => { b.size = new Vector2(w, h); b.isTrigger = trigger; b.offset = new Vector2(0, oy); });

    static Sprite Art(string name) => new Sprite { name = name };
    /// <summary>
    /// Arts("Lever", "Up", "Glow", "Down") gives sprites named "Lever Up", "Lever Glow" and "Lever
    /// Down", in that order.
    /// </summary>
    static List<Sprite> Arts(string name, params string[] states) => states.Select(s => Art(name + " " + s)).ToList();
    /// <summary>
    /// A mono 44100 Hz clip with seconds × 44100 samples, so its length is the given seconds: 0.5
    /// gives 22050 samples, 20 gives 882000.
    /// </summary>
    static AudioClip Sound(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    static GameObject Prefab(string name, int layer = 0, string tag = "Untagged") => Obj(name, 0, 0, null, layer, tag);

    static TextMeshProUGUI Text(string name, Transform parent) => Add<TextMeshProUGUI>(Obj(name, 0, 0, parent));

    static void Click(string name, GameObject owner, Action<string> act) => clicks[name] = (owner, act);

    static GameObject Place(GameObject prefab, float x, float y, Transform parent = null)
    {
        GameObject g = UnityEngine.Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity);
        // Instantiate adds "(Clone)" to the copy's name; the plain name is restored so lookups
        // such as Find match it.
        g.name = prefab.name;
        if (parent != null) g.transform.SetParent(parent);
        return g;
    }

    static GameObject Effect(string name) => Engine.Prefab(Add<SpriteRenderer>(Prefab(name), s => s.sprite = Art(name)).gameObject);
    static GameObject Line(string name) => Engine.Prefab(Add<LineRenderer>(Prefab(name)).gameObject);

    /// <summary>
    /// A dynamic body with a sprite, a mass and one solid box centred on its origin; it is not
    /// registered here, so callers wrap it in Engine.Prefab, except Level1's Cart, which stays a
    /// scene object.
    /// </summary>
    static GameObject Body(string name, float w, float h, float mass, int layer = 0)
    {
        GameObject g = Prefab(name, layer);
        Add<SpriteRenderer>(g, s => s.sprite = Art(name));
        Add<Rigidbody2D>(g, r => r.mass = mass);
        Box(g, w, h);
        return g;
    }

    // ---------------------------------------------------------------- prefabs

    static void Prefabs()
    {
        profile = new PostProcessingProfile { name = "PostProcessing Profile" };
        mixer = new AudioMixer { name = "Mixer" };
        // Zero-friction material for the enemy and boss colliders, so they slide along floors and
        // walls without friction.
        character = new PhysicsMaterial2D { name = "Character", friction = 0 };
        // "Outside" is the starting snapshot; Level1's Cave area makes a second snapshot on this
        // same mixer.
        mixer.currentSnapshot = new AudioMixerSnapshot { name = "Outside", audioMixer = mixer };
        health = Effect("Health Bar");
        // The text child is added before registering, so the popup prefab carries it.
        popup = Prefab("Popup"); Text("Text", popup.transform); Engine.Prefab(popup);
        trajectory = Line("Trajectory"); shotLaser = Line("Shot Laser"); beam = Line("Laser Beam");
        hitEffect = Effect("Hit"); enemyHit = Effect("Blood"); explosion = Effect("Explosion"); summon = Effect("Summon Circle");
        casing = Engine.Prefab(Body("Casing", 0.2f, 0.1f, 0.1f)); magazine = Engine.Prefab(Body("Magazine", 0.3f, 0.5f, 0.2f));
        pieces = new[] { "Old Boss Shell", "Old Boss Core" }.Select(n => Engine.Prefab(Body(n, 1, 1, 2))).ToList();

        // Array position becomes the item id, so Key is 0 and Shotgun is 11.
        string[] names = { "Key", "Special Key", "Ammo", "Heal", "Big Heal", "Candle", "Pistol", "Medkit", "Bat", "Rifle", "SMG", "Shotgun" };
        items = names.Select((n, id) =>
        {
            GameObject g = Prefab(n, IgnoreRaycast);
            Add<SpriteRenderer>(g);
            // A 1×1 pickup trigger with its bottom at the origin.
            Box(g, 1, 1, true, 0.5f);
            // Ids 0 and 1 give sound 0, ids 2 to 4 give 1, the rest give 2, in line with the
            // player's itemSounds Key Pickup, Supply Pickup and Item Pickup.
            Add<Item>(g, i => { i.id = id; i.itemName = n; i.sprites = Arts(n, "Idle", "Glow"); i.sound = id < 2 ? 0 : id < 5 ? 1 : 2; });
            return Engine.Prefab(g);
        }).ToList();

        enemyBullet = Prefab("Enemy Bullet", BulletLayer, "EnemyBullet");
        Add<SpriteRenderer>(enemyBullet, s => s.sprite = Art("Bullet"));
        Add<EnemyBullet>(enemyBullet, b => { b.speed = 15; b.layerMask = (1 << PlayerLayer) | (1 << Ground); });
        // Zero gravity keeps the bullet on a straight line.
        Add<Rigidbody2D>(enemyBullet, r => r.gravityScale = 0);
        // Setting the Die trigger switches the bullet's object off.
        Add<Animator>(enemyBullet).BindDeactivate("Die");
        Box(enemyBullet, 0.3f, 0.3f, true);
        Engine.Prefab(enemyBullet);

        GameObject enemy = Prefab("Enemy", EnemyLayer, "Enemy");
        // A separate collider tagged Head at y 2.75, 0.5 high, spanning 2.5 to 3.0, just above the
        // 2.5-high body box.
        Obj("Head", 0, 2.75f, enemy.transform, EnemyLayer, "Head").AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.5f);
        Transform shot = Obj("Shot", 0.8f, 2f, enemy.transform).transform;
        Add<SpriteRenderer>(enemy, s => s.sprite = Art("Enemy"));
        Box(enemy, 1, 2.5f, false, 1.25f).sharedMaterial = character;
        Add<Enemy>(enemy, e =>
        {
            e.health = 50; e.detectionRange = 15; e.damage = 10; e.shot = shot; e.bulletPrefab = enemyBullet;
            // Both masks are 768: player and ground.
            e.layerMask = e.coverMask = (1 << PlayerLayer) | (1 << Ground);
            e.attacks = new List<EnemyAttack> { new EnemyAttack { type = Enemy.AttackType.Melee, delayAmount = 1, damage = 1 },
                new EnemyAttack { type = Enemy.AttackType.Projectile, delayAmount = 1, damage = 1, speed = 15 } };
            e.hurtSound = Sound("Enemy Hurt"); e.deathSound = Sound("Enemy Death"); e.headShotSound = Sound("Headshot");
            e.footstepSounds = new List<AudioClip> { Sound("Enemy Step Grass"), Sound("Enemy Step Cave"), Sound("Enemy Step Metal") };
        });
        Add<AudioSource>(enemy); Add<AudioSource>(enemy);
        Add<Rigidbody2D>(enemy, r => { r.gravityScale = 3; r.drag = 2; });
        // The bar sits at 3.3, above the head's top at 3.0; healthDisplay is health × 0.01, here
        // 50 → 0.5.
        Add<HealthBar>(enemy, h => { h.healthPrefab = health; h.offset = new Vector3(0, 3.3f); h.healthDisplay = 50 * 0.01f; });
        // While Speed is above zero, FootStep is sent to the enemy's scripts every 0.4 s.
        Add<Animator>(enemy).Bind("Speed", "FootStep", 0.4f);
        enemies = new List<GameObject> { Engine.Prefab(enemy) };

        speechBubble = Prefab("Speech Bubble");
        Add<SpeechBubble>(speechBubble).text = Text("Text", speechBubble.transform);
        Engine.Prefab(speechBubble);

        deadBoss = Prefab("Dead Boss");
        Add<Animator>(deadBoss);
        // The dying body is a child of the Dead Boss root, each with its own Animator; DeadBoss
        // and DialogGenerator sit on the child.
        GameObject body = Obj("Dying Boss", 0, 0, deadBoss.transform, EnemyLayer, "DeadBoss");
        Add<SpriteRenderer>(body, s => s.sprite = Art("Dead Boss"));
        Box(body, 2, 2, true, 1);
        Add<Animator>(body);
        DeadBoss dying = Add<DeadBoss>(body, d => d.dieDialog = "You... will regret... this.");
        Add<DialogGenerator>(body, d =>
        {
            d.speechBubblePrefab = speechBubble;
            // The root dialog has no answer and rep 0; its answers follow as branch 0 (rep 1,
            // spare) and branch 1 (rep -1, finish).
            d.dialog = Branch(null, 0, "You have beaten me.", "What will you do now?");
            d.dialog.branches.Add(Branch("Spare it", 1, "Thank you. I will not forget this."));
            d.dialog.branches.Add(Branch("Finish it", -1, "Then do it."));
            // Both answers call _Die on the same DeadBoss: sparing passes false, finishing passes
            // true.
            d.dialog.branches[0].onTalk.AddPersistentListener(dying, "_Die", false);
            d.dialog.branches[1].onTalk.AddPersistentListener(dying, "_Die", true);
        });
        Engine.Prefab(deadBoss);

        GameObject boss = Prefab("Boss", EnemyLayer, "Boss");
        // The head collider at y 4.4, 0.8 high, spans 4.0 to 4.8, above the 4-high body box.
        Obj("Head", 0, 4.4f, boss.transform, EnemyLayer, "Head").AddComponent<BoxCollider2D>().size = new Vector2(1, 0.8f);
        Transform bossShot = Obj("Shot", 1.2f, 3, boss.transform).transform, bossLaser = Obj("Laser", 0, 4, boss.transform).transform;
        Add<SpriteRenderer>(boss, s => s.sprite = Art("Boss"));
        Box(boss, 2, 4, false, 2).sharedMaterial = character;
        Add<Boss>(boss, b =>
        {
            b.health = 100; b.speed = 3; b.detectionRange = 20; b.damage = 5; b.shot = bossShot; b.laser = bossLaser;
            b.layerMask = b.coverMask = (1 << PlayerLayer) | (1 << Ground);
            b.attacks = new List<Attack> { new Attack { type = Boss.AttackType.Projectile, name = "Projectile", speed = 15, delayAmount = 2 },
                new Attack { type = Boss.AttackType.Laser, name = "Laser", speed = 0.5f, spread = 2, delayAmount = 2, damage = 2 },
                new Attack { type = Boss.AttackType.Summon, name = "Summon", spread = 3, delayAmount = 4 },
                new Attack { type = Boss.AttackType.Melee, name = "Melee", delayAmount = 1, damage = 2 } };
            b.bulletPrefab = enemyBullet; b.laserPrefab = beam; b.summonPrefab = summon; b.deadBossPrefab = deadBoss;
            b.deathSound = Sound("Boss Death"); b.hurtSound = Sound("Boss Hurt"); b.headShotSound = Sound("Boss Headshot");
        });
        Add<AudioSource>(boss);
        Add<Rigidbody2D>(boss, r => { r.gravityScale = 3; r.drag = 2; r.mass = 2; });
        // A double-size bar at 5.5; 100 × 0.01 gives a display of 1.
        Add<HealthBar>(boss, h => { h.healthPrefab = health; h.offset = new Vector3(0, 5.5f); h.sizeMultiplier = 2; h.healthDisplay = 100 * 0.01f; });
        bosses = new List<GameObject> { Engine.Prefab(boss) };

        // Barrel and crate are tagged Destroyable; the healer is on the enemy layer but untagged,
        // and its BossHealer tag is on the child made below.
        GameObject barrel = Prefab("Barrel", EnemyLayer, "Destroyable"), crateBox = Prefab("Wooden Box", EnemyLayer, "Destroyable"), healer = Prefab("Boss Healer", EnemyLayer);
        Add<SpriteRenderer>(barrel, s => s.sprite = Art("Barrel")); Add<SpriteRenderer>(crateBox, s => s.sprite = Art("Box")); Add<SpriteRenderer>(healer, s => s.sprite = Art("Healer"));
        Box(barrel, 1, 1.5f, true, 0.75f); Box(crateBox, 1, 1, true, 0.5f); Box(healer, 1, 2, true, 1);
        GameObject reach = Obj("Healer Reach", 0, 0, healer.transform, IgnoreRaycast, "BossHealer");
        Box(reach, 6, 6, true, 1);
        // Barrel mask 512 + 1024 + 1 = 1537: player, enemy and layer 0.
        Destroyable explosive = Add<Destroyable>(barrel, d => { d.health = 20; d.explosive = true; d.id = 0; d.instantiatePrefab = explosion; d.layerMask = (1 << PlayerLayer) | (1 << EnemyLayer) | 1; });
        explosive.onDestroy.AddPersistentListener(explosive, "Explode");
        Add<Destroyable>(crateBox, d => { d.health = 30; d.id = 1; });
        Add<Destroyable>(healer, d => { d.health = 40; d.id = 2; });
        // The heal script sits on the reach child, but its laser line is added to the healer
        // parent.
        Add<BossHealer>(reach, h => { h.amount = 2; h.laser = Add<LineRenderer>(healer); });
        // Each bar shows health × 0.01: barrel 20 → 0.2, crate 30 → 0.3, healer 40 → 0.4.
        foreach (GameObject d in new[] { barrel, crateBox, healer }) (d.GetComponent<HealthBar>().healthPrefab, d.GetComponent<HealthBar>().healthDisplay) = (health, d.GetComponent<Destroyable>().health * 0.01f);
        destroyables = new List<GameObject> { Engine.Prefab(barrel), Engine.Prefab(crateBox), Engine.Prefab(healer) };

        // Crate is mass 1, not heavy, id 0; Heavy Crate is mass 3, heavy, id 1.
        throwables = new[] { ("Crate", 1f, false), ("Heavy Crate", 3f, true) }.Select((t, id) =>
        {
            GameObject g = Body(t.Item1, 1, 1, t.Item2);
            // Adds a 2×2 trigger around Body's solid 1×1 box.
            Box(g, 2, 2, true);
            Add<Throwable>(g, th => { th.heavy = t.Item3; th.id = id; th.sprites = Arts(t.Item1, "Idle", "Glow"); });
            return Engine.Prefab(g);
        }).ToList();

        GameObject bucket = Body("Bucket", 0.8f, 0.8f, 1);
        // The bucket is object id 0 and is marked instantiated; Level1's Cart uses id 1 and does
        // not set that mark.
        Add<ObjectPos>(bucket, o => { o.instantiated = true; o.id = 0; });
        objects = new List<GameObject> { Engine.Prefab(bucket) };
    }

    /// <summary>
    /// Each branch gets its own empty sub-branch list and its own UnityEvent, so listeners added to
    /// one branch stay on it.
    /// </summary>
    static DialogBranch Branch(string answer, int rep, params string[] lines) =>
        new DialogBranch { answer = answer, rep = rep, dialog = lines.ToList(), branches = new List<DialogBranch>(), onTalk = new UnityEvent() };

    // ---------------------------------------------------------------- MainMenu

    static void MainMenu()
    {
        clicks.Clear();
        GameObject manager = Obj("GameManager", 0, 0);
        Add<GameManager>(manager, m =>
        {
            // The prefab lists come from the static fields, which are null unless Prefabs has run.
            m.itemPrefabs = items; m.enemyPrefabs = enemies; m.bossPrefabs = bosses;
            m.destroyablePrefabs = destroyables; m.throwablePrefabs = throwables; m.objectPrefabs = objects;
            m.onDie.AddListener(() => Debug.Log("YOU DIED"));
        });
        GameObject music = Obj("Music", 0, 0);
        Add<AudioSource>(music);
        Add<MusicManager>(music).tracks = new List<AudioClip> { Sound("Track - Rain", 20), Sound("Track - Dark Halls", 30) };
        GameObject camera = Obj("Main Camera", 0, 0, null, 0, "MainCamera");
        Add<Camera>(camera); Add<Animator>(camera);

        GameObject menu = Obj("Menu", 0, 0);
        Click("New", menu, v => GameManager.control.New());
        Click("Load", menu, v => GameManager.control.Load());
        Click("Quit", menu, v => GameManager.control.Quit());
        GameObject graphics = Obj("Graphics", 0, 0);
        GraphicsMenuManager settings = Add<GraphicsMenuManager>(graphics, g =>
        {
            g.profile = profile;
            // Label order Dithering, Vignette, Bloom matches the click names below.
            g.text = new List<TextMeshProUGUI> { Text("Dithering Label", graphics.transform), Text("Vignette Label", graphics.transform), Text("Bloom Label", graphics.transform) };
        });
        Slider brightness = Add<Slider>(Obj("Brightness", 0, 0, graphics.transform));
        InputField lights = Add<InputField>(Obj("Pixel Lights", 0, 0, graphics.transform));
        // C# gives each foreach pass a fresh variable, so each lambda passes its own name.
        foreach (string name in new[] { "Dithering", "Vignette", "Bloom" }) Click(name, graphics, v => settings.ChangeValue(name));
        // Parsed with the invariant culture, so "0.5" reads the same in any locale; text that is
        // not a number makes float.Parse throw.
        Click("Brightness", graphics, v => { brightness.value = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); settings.ChangeBrightness(brightness); });
        Click("PixelLights", graphics, v => { lights.text = v; settings.ChangePixelLightCount(lights); });

        GameObject wheel = Obj("Wheel", 0, -3);
        Add<Rigidbody>(wheel);
        // The shader is looked up by name; it is found because Register declared
        // "Hidden/MotionVectors".
        Renderer motion = Add<Renderer>(Obj("Motion Vectors", 0, 0, wheel.transform), r => r.sharedMaterial = new Material(Shader.Find("Hidden/MotionVectors")) { name = "Motion Vectors" });
        Add<ExampleWheelController>(wheel, w => { w.acceleration = 50; w.motionVectorRenderer = motion; });
        GameObject tiles = Obj("Tiled Texture", 4, -3);
        Add<Renderer>(tiles, r => r.sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = "Tiles" });
        // The type is resolved from its name in Assembly-CSharp at run time; Type.GetType gives
        // null if no such type exists.
        tiles.AddComponent(Type.GetType("AnimateTiledTexture, Assembly-CSharp"));
    }

    // ---------------------------------------------------------------- levels

    static GameObject objectRoot;

    // What every level has: camera, GUI, pause menu, sound manager, mouse position and the player.
    static GameObject LevelBase()
    {
        clicks.Clear();
        GameObject camera = Obj("Main Camera", 0, 0, null, 0, "MainCamera");
        // At z -10 the camera sits in front of the level plane at z 0.
        camera.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(camera, c => c.orthographicSize = 8);
        // The Aim Camera child has no MainCamera tag, so Camera.main stays the outer camera.
        Add<Camera>(Obj("Aim Camera", 0, 0, camera.transform), c => c.orthographicSize = 8);
        Camera2DFollow follow = Add<Camera2DFollow>(camera);

        GameObject canvas = Obj("Canvas", 0, 0);
        GameObject healthPanel = Obj("Health Panel", 0, 0, canvas.transform), ammoPanel = Obj("Ammo Panel", 0, 0, canvas.transform),
            keysPanel = Obj("Keys Panel", 0, 0, canvas.transform), itemPanel = Obj("Item Panel", 0, 0, canvas.transform), note = Obj("Note Panel", 0, 0, canvas.transform);
        GameObject pauseMenu = Obj("Pause Menu", 0, 0, canvas.transform);
        Add<Image>(Obj("Picture", 0, 0, note.transform));
        GameGuiManager gui = Add<GameGuiManager>(canvas, g =>
        {
            g.health = Add<Image>(Obj("Health", 0, 0, healthPanel.transform), i => i.color = Color.green);
            g.ammoText = Text("Ammo", ammoPanel.transform); g.ammoInClipText = Text("Clip", ammoPanel.transform);
            g.keysText = Text("Keys", keysPanel.transform); g.specialKeysText = Text("Special Keys", keysPanel.transform);
            g.repText = Text("Reputation", keysPanel.transform);
            g.item = Add<Image>(Obj("Item", 0, 0, itemPanel.transform));
            g.note = note; g.noteTitleText = Text("Note Title", note.transform); g.noteBodyText = Text("Note Body", note.transform);
            g.noteSprites = Arts("Note", "Picture");
            // Icon order Candle, Gun, Medkit, Bat matches the player's item holders; the gun icons
            // match the order of p.guns.
            g.itemSprites = Arts("Icon", "Candle", "Gun", "Medkit", "Bat");
            g.gunSprites = Arts("Icon", "Pistol", "Rifle", "SMG", "Shotgun");
            g.hideOnNoteOpen = new List<GameObject> { healthPanel, ammoPanel, keysPanel, itemPanel };
            GameObject answers = Obj("Answers", 0, 0, canvas.transform);
            g.answers = Enumerable.Range(1, 4).Select(i => Text("Answer " + i, answers.transform)).ToList();
            g.progressSlider = Add<Slider>(Obj("Loading Progress", 0, 0, canvas.transform));
            g.dark = Add<Image>(Obj("Fade", 0, 0, canvas.transform));
            g.fadeFromStartTime = 1; g.fadeFromStartSmoothing = 0.1f;
        });
        // The note and the pause menu start hidden, after their references are wired.
        note.SetActive(false);
        pauseMenu.SetActive(false);
        Click("CloseNote", note, v => gui.CloseNote());
        PauseMenuManager pause = Add<PauseMenuManager>(Obj("Pause Menu Manager", 0, 0), p =>
        {
            p.PauseMenu = pauseMenu;
            // Unlike hideOnNoteOpen, this list also includes the note.
            p.disableOnPause = new List<GameObject> { healthPanel, ammoPanel, keysPanel, itemPanel, note };
        });
        Click("Resume", pauseMenu, v => pause.UnPause());
        Click("Save", pauseMenu, v => pause.Save());
        Click("MainMenu", pauseMenu, v => pause.MainMenu());

        GameObject sound = Obj("SoundManager", 0, 0);
        // The source is added first, on the wind clip; SoundManager's Awake fetches it, and
        // ambience index 1 is the cave clip that Level1's Cave area asks for.
        Add<AudioSource>(sound, a => a.clip = Sound("Ambience - Wind", 10));
        Add<SoundManager>(sound).ambience = new List<AudioClip> { Sound("Ambience - Wind", 10), Sound("Ambience - Cave", 10) };
        Add<MousePos>(Obj("MousePos", 0, 0), m => m.multiplier = 1);

        GameObject player = Obj("Player", 0, 0, null, PlayerLayer, "Player");
        // Arms at y 1.5; the shot point is 1.2 ahead of them and the item holders 0.6 ahead.
        GameObject arms = Obj("Arms", 0, 1.5f, player.transform);
        GameObject shot = Obj("Shot Point", 1.2f, 0, arms.transform);
        List<GameObject> holders = new[] { "Candle", "Gun", "Medkit", "Bat" }.Select(n => Obj(n, 0.6f, 0, arms.transform)).ToList();
        foreach (GameObject h in holders) { Add<SpriteRenderer>(h, s => s.sprite = Art(h.name)); h.SetActive(false); }
        Add<SpriteRenderer>(player, s => s.sprite = Art("Player"));
        Box(player, 1, 2.5f, false, 1.25f);
        Add<Rigidbody2D>(player, r => r.gravityScale = 3);
        // CharacterController2D writes the absolute horizontal velocity to Speed every frame, so
        // while the player moves, FootStep is sent every 0.35 s.
        Add<Animator>(player).Bind("Speed", "FootStep", 0.35f);
        List<AudioSource> sources = Enumerable.Range(0, 3).Select(i => player.AddComponent<AudioSource>()).ToList();
        // The Rigidbody2D and Animator that CharacterController2D requires are already on the
        // player.
        Add<CharacterController2D>(player);
        Add<Player2D>(player, p =>
        {
            p.laserPrefab = trajectory; p.shotLaserPrefab = shotLaser; p.hitPrefab = hitEffect; p.textPrefab = popup; p.enemyHitPrefab = enemyHit;
            // Only the first gun has casing and magazine prefabs.
            p.guns = new List<Gun>
            {
                new Gun { type = Gun.GunType.SemiAutomatic, damage = 10, headshotMultiplier = 3, spread = 1, spreadPerShot = 0.5f, delay = 0.25f, range = 40, bulletAmount = 1, bulletForce = 50, ammoPerClip = 8, reloadTime = 1, bulletPrefab = casing, clipPrefab = magazine },
                new Gun { type = Gun.GunType.SemiAutomatic, damage = 25, headshotMultiplier = 4, spread = 0.5f, spreadPerShot = 1, delay = 0.6f, range = 60, bulletAmount = 1, bulletForce = 100, ammoPerClip = 6, reloadTime = 1.5f },
                new Gun { type = Gun.GunType.Automatic, damage = 6, headshotMultiplier = 2, spread = 2, spreadPerShot = 0.5f, delay = 0.1f, range = 30, bulletAmount = 1, bulletForce = 20, ammoPerClip = 24, reloadTime = 1.2f },
                new Gun { type = Gun.GunType.SemiAutomatic, damage = 8, headshotMultiplier = 2, spread = 6, spreadPerShot = 1, delay = 0.8f, range = 15, bulletAmount = 5, bulletForce = 80, ammoPerClip = 6, reloadTime = 2 },
            };
            foreach (Gun g in p.guns) { g.shotSound = Sound("Shot"); g.noAmmoSound = Sound("Click"); g.reloadSound = Sound("Reload"); }
            p.shot = shot; p.arms = arms; p.items = holders; p.audioSources = sources;
            // Player mask 256 + 1024 + 2048 = 3328: ground, enemies and bullets.
            p.layerMask = (1 << Ground) | (1 << EnemyLayer) | (1 << BulletLayer);
            p.itemSounds = new List<AudioClip> { Sound("Key Pickup"), Sound("Supply Pickup"), Sound("Item Pickup"), Sound("Lever") };
            p.noteSounds = new List<AudioClip> { Sound("Paper") };
            p.hitSound = Sound("Bat Hit");
            p.footstepSounds = new List<AudioClip> { Sound("Step Grass"), Sound("Step Cave"), Sound("Step Metal") };
        });
        follow.target = player.transform;
        // Doors, the blast door and the Cart are parented here, so it must exist before Door runs;
        // Loaders adds ObjectLoader to it.
        objectRoot = Obj("Objects", 0, 0);
        return player;
    }

    /// <summary>
    /// Floor("Ground", -8, 10, 0) gives a box 18 wide and 2 high centred at (1, -1), so its surface
    /// is y 0.
    /// </summary>
    static GameObject Floor(string name, float from, float to, float top) => Box(Obj(name, (from + to) / 2, top - 1, null, Ground), to - from, 2).gameObject;

    static Door Door(string name, float x, bool locked, bool special, bool disabled, bool solid)
    {
        GameObject g = Obj(name, x, 0, objectRoot.transform, Ground);
        // Dark must stay the first child, because d.dark reads GetChild(0).
        Obj("Dark", 0, 1.5f, g.transform).SetActive(false);
        Add<SpriteRenderer>(g);
        // Only solid doors get the 1×3 blocking box; every door gets the 3×3 trigger, both with
        // their bottoms at the door's base.
        if (solid) Box(g, 1, 3, false, 1.5f);
        Box(g, 3, 3, true, 1.5f);
        return Add<Door>(g, d =>
        {
            d.dark = g.transform.GetChild(0).gameObject; d.sprites = Arts(name, "Closed", "Highlighted", "Open");
            d.sounds = new List<AudioClip> { Sound("Door Open"), Sound("Door Locked"), Sound("Door Stuck") };
            d.locked = locked; d.special = special; d.disabled = disabled;
        });
    }

    static void Loaders()
    {
        // Called at the end of each level, after all of its objects are created.
        objectRoot.AddComponent<ObjectLoader>();
        Obj("Environment", 0, 0).AddComponent<EnvironmentLoader>();
    }

    static void Level1()
    {
        LevelBase();
        // The pit surface is at -12 from x -40 to -8; its wall at x -41 spans y -13 to 1.
        Floor("Pit Floor", -40, -8, -12); Box(Obj("Pit Wall", -41, -6, null, Ground), 2, 14);
        Floor("Ground", -8, 10, 0); Floor("Ground 2", 14, 200, 0);
        // Metal fills the gap from 10 to 14; override id 2 is the metal entry in both footstep
        // lists.
        Floor("Metal Floor", 10, 14, 0).AddComponent<FootstepSoundOverride>().id = 2;
        Box(Obj("End Wall", 170, 5, null, Ground), 2, 10);

        Door("Disabled Door", -4, false, false, true, false);
        // Items are 2 apart: Key at x 3, Shotgun (id 11) at 25.
        for (int id = 0; id < items.Count; id++) Place(items[id], 3 + 2 * id, 0);

        GameObject note = Obj("Note", 28, 0, null, IgnoreRaycast);
        Add<SpriteRenderer>(note); Box(note, 1, 1, true, 0.5f);
        Add<Note>(note, n => { n.title = "Day 12"; n.body = "The doors ahead are locked.\nThe keys are on the way."; n.sprites = Arts("Note", "Idle", "Glow"); });

        BlastDoor blast = Add<BlastDoor>(Obj("Blast Door", 33, 6, objectRoot.transform, Ground), b => { b.retractedLength = 1; b.extendedLength = 8; b.mask = 1 << Ground; });
        Add<SpriteRenderer>(blast.gameObject, s => s.size = new Vector2(1, 6)); Add<AudioSource>(blast.gameObject, a => a.clip = Sound("Blast Door"));
        GameObject lever = Obj("Lever", 31, 0, null, IgnoreRaycast);
        Add<SpriteRenderer>(lever); Box(lever, 1, 1, true, 0.5f);
        // The lever calls the blast door's Interact; sound 3 is the Lever clip.
        Add<Interactable>(lever, i => { i.sprites = Arts("Lever", "Up", "Glow", "Down"); i.sound = 3; i.onInteract.AddPersistentListener(blast, "Interact"); });

        GameObject area = Obj("Cave Area", 40, 0, null, IgnoreRaycast);
        // Covers x 36 to 44 and y 0 to 6.
        Box(area, 8, 6, true, 3);
        Add<SoundArea>(area, s => { s.clipIndex = 1; s.snapshot = new AudioMixerSnapshot { name = "Cave", audioMixer = mixer }; });

        // y 0.5 rests the crates' 1×1 boxes on the ground at 0.
        Place(throwables[0], 46, 0.5f); Place(throwables[1], 50, 0.5f);
        Place(destroyables[0], 53, 0); Place(destroyables[1], 55, 0);
        Door("Locked Door", 58, true, false, false, true);
        Door("Special Door", 61, true, true, false, true);

        // A localScale.x of -1 faces left, the same flip CharacterController2D gives the player
        // when it moves left.
        Place(enemies[0], 72, 0).transform.localScale = new Vector3(-1, 1, 1);
        Place(enemies[0], 76, 0).transform.localScale = new Vector3(-1, 1, 1);
        Place(bosses[0], 100, 0).transform.localScale = new Vector3(-1, 1, 1);
        Place(destroyables[2], 103, 0);

        GameObject old = Obj("Old Boss", 125, 4, null, EnemyLayer);
        Add<SpriteRenderer>(old, s => s.sprite = Art("Old Boss"));
        Add<Rigidbody2D>(old, r => r.gravityScale = 0);
        // When Attacking turns true, Fire is sent once.
        Add<Animator>(old).Bind("Attacking", "Fire");
        Add<BossOld>(old, b =>
        {
            b.laser = Obj("Laser", 0, 0, old.transform); b.laserBeamPrefab = beam; b.speed = 0.5f; b.detectionRange = 12;
            b.layerMask = (1 << PlayerLayer) | (1 << Ground); b.damage = 2; b.health = 200; b.destroyPrefab = pieces;
            b.attacks = Enumerable.Range(0, 3).Select(id => new AttackOld { type = 0, id = id, damage = 1, spread = id == 0 ? 5 : 3, delay = 1, amount = 1 }).ToList();
        });
        (old.GetComponent<HealthBar>().healthPrefab, old.GetComponent<HealthBar>().healthDisplay) = (health, 200 * 0.005f);

        GameObject cart = Body("Cart", 2, 1, 5);
        Add<ObjectPos>(cart, o => o.id = 1);
        // The Cart is parented first and its world position is set after that.
        cart.transform.SetParent(objectRoot.transform);
        cart.transform.position = new Vector3(143, 0.5f);
        Place(objects[0], 146, 0.5f);

        GameObject next = Obj("Next Level", 160, 0, null, IgnoreRaycast);
        Box(next, 2, 6, true, 3);
        // "LEVEL 2" matches the name Register gives the second level.
        Add<NextLevel>(next, n => { n.level = "LEVEL 2"; n.fadeTime = 1; n.fadeSmoothing = 0.1f; });
        Loaders();
    }

    static void Level2()
    {
        LevelBase();
        Floor("Ground", -20, 60, 0);
        Box(Obj("Wall", -21, 5, null, Ground), 2, 10); Box(Obj("End Wall", 61, 5, null, Ground), 2, 10);
        // Level2 has a single Ammo pickup (items[2]) at x 6 and one left-facing enemy at x 30.
        Place(items[2], 6, 0);
        Place(enemies[0], 30, 0).transform.localScale = new Vector3(-1, 1, 1);
        Loaders();
    }
}
