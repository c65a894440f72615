/*
 * Checks the player: walking, crawling, footsteps and sound areas, picking items up, equipping,
 * guns, reload, medkit, bat, doors, the lever, notes, throwables and fall damage. Helpers start a
 * new game or put the player at an x, set the gun and clip by hand, and aim with MouseAt before
 * holding Aim and pressing Fire1. Audio source 1 is checked for footsteps and source 2 for item,
 * weapon and lever sounds.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player.
public class PlayerTests : GameTest
{
    /// <summary>
    /// Indexes the player's AudioSources in component order.
    /// </summary>
    static AudioSource Source(int i) => Find("Player").GetComponents<AudioSource>()[i];
    static float X => Find("Player").transform.position.x;

    /// <summary>
    /// Walks right to each of the 12 items in LEVEL 1 and presses Use there; the final wait lets
    /// the last pickup finish.
    /// </summary>
    static void PickUpEverything()
    {
        Run("click New\nwait 0.5\naxis Horizontal 1\nwait 0.35\naxis Horizontal 0\npress Use");
        for (int i = 1; i < 12; i++) Do("axis Horizontal 1\nwait 0.25\naxis Horizontal 0\nwait 0.5\npress Use");
        Do("wait 0.6");
    }

    [Fact]
    public void WalkingMovesAndFacesTheWayAndCrawlingIsSlowerWithTheCandleSlot()
    {
        // 0.5 s of walking ends at x 3.5..4.5; crouching left crawls at -3, faces left and shows
        // the candle in slot 0.
        Run("click New\nwait 0.5\naxis Horizontal 1\nwait 0.5");
        Assert.InRange(X, 3.5f, 4.5f);
        Assert.Equal("Step Grass", Source(1).clip.name);
        Do("axis Horizontal -1\nhold Crouch\nwait 0.5");
        Assert.True(Find("Player").GetComponent<CharacterController2D>().crawling);
        Assert.Equal((-3f, -1f, 0), (Find("Player").GetComponent<Rigidbody2D>().velocity.x, Find("Player").transform.localScale.x, Player.equipped));
        Assert.True(Find("Candle").activeSelf);
    }

    [Fact]
    public void FootstepsUseTheGroundOverrideAndTheSoundAreaSwitchesAmbienceAndSnapshot()
    {
        // The metal ground at x 10.5 overrides the step sound; at x 37 the cave area switches the
        // sound index to 1, the mixer snapshot to Cave, the steps and the ambience.
        StandAt(10.5f);
        Do("axis Horizontal 1\nwait 0.4");
        Assert.Equal("Step Metal", Source(1).clip.name);
        Find("Player").transform.position = new Vector3(37, 0);
        Do("wait 0.5\naxis Horizontal 0\nwait 2");
        Assert.Equal((1, "Cave"), (SoundManager.sound.soundIndex, Get<SoundArea>("Cave Area").snapshot.audioMixer.currentSnapshot.name));
        Assert.Equal("Step Cave", Source(1).clip.name);
        Assert.Equal("Ambience - Cave", Get<AudioSource>("SoundManager").clip.name);
    }

    [Fact]
    public void UsePicksUpEveryItemWithAPopupASoundAndASave()
    {
        // Every item is counted, the last popup reads "Shotgun", and the automatic save holds no
        // items but keeps ammo 110 and gun 3.
        PickUpEverything();
        Assert.Equal((1, 1, 110, 3, true, true, true, 3), (Game.keys, Game.specialKeys, Game.ammo, Game.healAmmo, Game.hasCandle, Game.hasMedkit, Game.hasBat, Game.gun));
        Assert.Equal("Shotgun", Scenes.Live().Last(o => o.name == "Popup(Clone)").transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("Item Pickup", Source(2).clip.name);
        SaveData save = JsonUtility.FromJson<SaveData>(File.ReadAllText(Path.Combine(data, "Save.ken")));
        Assert.Equal((0, 110, 3), (save.items.Count, save.player.ammo, save.player.gun));
    }

    [Fact]
    public void KeysOneToFourEquipWhatThePlayerHasAndTheHudShowsIt()
    {
        // Pressing 2 before owning a gun leaves equipped at 0.
        Run("click New\nwait 0.6\npress 2");
        Assert.Equal(0, Player.equipped);
        PickUpEverything();
        // Slot 3 is the medkit, with heal ammo shown as "3" in the clip text and a blank ammo
        // text; slot 2 shows the reserve of 110; slot 4 shows the bat; slot 1 the candle.
        Do("press 3\nwait 0.1");
        Assert.Equal((2, "Icon Medkit", "3", ""), (Player.equipped, Get<Image>("Item").sprite.name, Get<TMPro.TextMeshProUGUI>("Clip").text, Get<TMPro.TextMeshProUGUI>("Ammo").text));
        Do("press 2\nwait 0.1");
        Assert.Equal((1, "Icon Shotgun", "110"), (Player.equipped, Get<Image>("Item").sprite.name, Get<TMPro.TextMeshProUGUI>("Ammo").text));
        Do("press 4\nwait 0.1");
        Assert.Equal((3, "", true), (Player.equipped, Get<TMPro.TextMeshProUGUI>("Ammo").text, Find("Bat").activeSelf));
        Do("press 1\nwait 0.1");
        Assert.Equal((0, "Icon Candle"), (Player.equipped, Get<Image>("Item").sprite.name));
    }

    /// <summary>
    /// Sets the gun and clip directly and presses 2 to equip the gun slot.
    /// </summary>
    static void Armed(int gun, float x, int clip = 8)
    {
        StandAt(x);
        Game.gun = gun;
        Game.ammoInClip = clip;
        Do("press 2");
    }

    [Fact]
    public void ShotsTakeARoundAndDamageEnemiesHeadsAndBosses()
    {
        // A body shot at x 72 takes the enemy to 40 and uses one round; a head shot at y 2.95
        // takes it to 10; at x 94 a shot takes the boss to 88.
        Armed(0, 67);
        Do(MouseAt(72, 1.5f) + "\nhold Aim\nwait 0.3\npress Fire1\nwait 0.3");
        Enemy enemy = Get<Enemy>("Enemy");
        Assert.Equal((40, 7), (enemy.health, Game.ammoInClip));
        Assert.NotNull(Find("Blood(Clone)"));
        Do(MouseAt(enemy.transform.position.x, 2.95f) + "\nwait 0.4\npress Fire1");
        Assert.Equal(10, enemy.health);
        Armed(0, 94);
        Do(MouseAt(100, 1.5f) + "\nhold Aim\nwait 0.3\npress Fire1");
        Assert.Equal(88, Get<Boss>("Boss").health);
    }

    [Fact]
    public void ShotsDamageDestroyablesStopEnemyBulletsAndAlertEnemiesAround()
    {
        // A shot at the barrel leaves it at 8; a shot at an enemy bullet disables it; a shot fired
        // near the enemy at x 60 raises its cooldown from 0 to 590..600.
        Armed(0, 50.5f);
        Do(MouseAt(53, 0.75f) + "\nhold Aim\nwait 0.3\npress Fire1\nwait 0.3");
        Assert.Equal(8, Get<Destroyable>("Barrel").health);
        Find("Player").transform.position = new Vector3(30, 0);
        GameObject bullet = Object.Instantiate(Get<Enemy>("Enemy").bulletPrefab, new Vector3(34, 1.5f), Quaternion.identity);
        Do("wait 0.1");
        Do(MouseAt(34, 1.5f) + "\nwait 0.3\npress Fire1");
        Assert.False(bullet.activeSelf);
        Find("Player").transform.position = new Vector3(55, 0);
        Do("wait 0.5");
        Do(MouseAt(60, 1.5f) + "\nwait 0.3");
        Assert.Equal(0, Get<Enemy>("Enemy").cooldown);
        Do("press Fire1");
        Assert.InRange(Get<Enemy>("Enemy").cooldown, 590, 600);
    }

    [Fact]
    public void SemiAutomaticFiresOnceAPressAutomaticWhileHeldAndAnEmptyClipClicks()
    {
        // Gun 0 fires only once while Fire1 is held for 1 s; gun 2 fires repeatedly (2..4 of 8
        // left) and its spread grows; an empty clip plays "Click".
        Armed(0, 30);
        Do(MouseAt(40, 1.5f) + "\nhold Aim\nwait 0.2\nhold Fire1\nwait 1");
        Assert.Equal(7, Game.ammoInClip);
        Armed(2, 30);
        Do("hold Fire1\nwait 0.5");
        Assert.InRange(Game.ammoInClip, 2, 4);
        Assert.True(Player.spreadMultplier > 0);
        Armed(2, 30, 0);
        Do("release Fire1\nwait 0.3\npress Fire1");
        Assert.Equal("Click", Source(2).clip.name);
    }

    [Fact]
    public void ReloadFillsTheClipFromTheReserveAfterTheReloadTime()
    {
        // Reloading an empty clip with 20 in reserve does nothing for 0.5 s, then gives 8 in the
        // clip and 12 in reserve; with 5 in reserve the clip gets 5 and the reserve 0.
        Armed(0, 5, 0);
        Game.ammo = 20;
        Do("wait 0.6\npress Reload\nwait 0.5");
        Assert.Equal(0, Game.ammoInClip);
        Do("wait 0.6");
        Assert.Equal((8, 12), (Game.ammoInClip, Game.ammo));
        Game.ammo = 5;
        Do("wait 1\npress Reload\nwait 1.1");
        Assert.Equal((5, 0), (Game.ammoInClip, Game.ammo));
    }

    [Fact]
    public void TheMedkitHealsFiftyForOneHealAmmoOnlyBelowFullHealth()
    {
        // At full health the medkit uses nothing; at 30 it heals to 80 for one heal ammo.
        StandAt(5);
        (Game.hasMedkit, Game.healAmmo) = (true, 2);
        Do("press 3\nwait 0.6\npress Fire1");
        Assert.Equal((100, 2), (Game.health, Game.healAmmo));
        Game.health = 30;
        Do("wait 0.6\npress Fire1");
        Assert.Equal((80, 1), (Game.health, Game.healAmmo));
    }

    [Fact]
    public void TheBatDamagesEnemiesAndDestroyables()
    {
        // The swing at x 54 destroys the wooden box with "Bat Hit"; at x 70.5 it hurts the enemy
        // without killing it.
        StandAt(54);
        Game.hasBat = true;
        Do("press 4\nwait 0.6\npress Fire1\nwait 0.1");
        Assert.Equal("Bat Hit", Source(2).clip.name);
        Assert.Null(Find("Wooden Box"));
        StandAt(70.5f);
        Do("press 4\nwait 0.6\npress Fire1");
        Assert.InRange(Get<Enemy>("Enemy").health, 1, 49);
    }

    [Fact]
    public void TheBatFinishesADeadBossAndBatsAnEnemyBulletAway()
    {
        // The bat sends the enemy bullet upward faster than 10 and disables it, and it also
        // finishes a dead boss placed beside the player.
        StandAt(30);
        Game.hasBat = true;
        GameObject bullet = Object.Instantiate(Get<Enemy>("Enemy").bulletPrefab, new Vector3(31, 1), Quaternion.identity);
        Do("press 4\nwait 0.6\npress Fire1\nwait 0.1");
        Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.y > 10);
        Assert.False(bullet.activeSelf);
        Object.Instantiate(Get<Boss>("Boss").deadBossPrefab, new Vector3(31.5f, 0), Quaternion.identity);
        Do("wait 0.6\npress Fire1\nwait 0.1");
        Assert.Equal(1, Game.bossesKilled);
    }

    [Fact]
    public void ALockedDoorWantsAKeyAndOpensWithOne()
    {
        // The last "Text" line of show reads "Locked"; with a key the door opens, the key is
        // spent, its colliders go off, its sprite changes and the save records "open":true.
        StandAt(56.5f);
        Do("press Use\nwait 0.1");
        Assert.Equal("\"Locked\"", Do("show").Split('\n').Select(l => l.Trim()).Last(l => l.StartsWith("Text")).Split(' ').Last());
        Assert.Equal("Door Locked", Get<AudioSource>("Locked Door").clip.name);
        Game.keys = 1;
        Do("wait 0.5\npress Use\nwait 0.1");
        Door door = Get<Door>("Locked Door");
        Assert.Equal((true, 0, false, "Locked Door Open"), (door.open, Game.keys, door.GetComponents<Collider2D>().Any(c => c.enabled), door.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Contains("\"open\":true", File.ReadAllText(Path.Combine(data, "Save.ken")));
    }

    [Fact]
    public void WalkingIntoADoorOpensItAndASpecialDoorWantsASpecialKey()
    {
        // A normal key does not open the special door, so the player stops at 59.5..60.1; with a
        // special key it opens, only the special key is spent, and the player walks past x 62.
        StandAt(59.5f);
        Game.keys = 1;
        Do("axis Horizontal 1\nwait 0.5");
        Door special = Get<Door>("Special Door");
        Assert.Equal((false, 1), (special.open, Game.keys));
        Assert.InRange(X, 59.5f, 60.1f);
        Game.specialKeys = 1;
        Do("axis Horizontal -1\nwait 0.1\naxis Horizontal 1\nwait 1");
        Assert.Equal((true, 0, 1), (special.open, Game.specialKeys, Game.keys));
        Assert.True(X > 62);
    }

    [Fact]
    public void ADisabledDoorOnlyPlaysItsSound()
    {
        // The disabled door plays "Door Stuck" and neither opens nor takes the key.
        StandAt(-3);
        Game.keys = 1;
        Do("press Use");
        Assert.Equal(("Door Stuck", false, 1), (Get<AudioSource>("Disabled Door").clip.name, Get<Door>("Disabled Door").open, Game.keys));
    }

    [Fact]
    public void UsingTheLeverRetractsTheBlastDoorAndAgainExtendsItToTheFloorAndSaves()
    {
        // Using the lever sets "Lever Down", shrinks the door to height 1, plays "Lever" and
        // saves.
        StandAt(31);
        string output = Do("press Use\nwait 0.1");
        Assert.Equal(("Lever Down", 1f, true), (Get<SpriteRenderer>("Lever").sprite.name, Get<SpriteRenderer>("Blast Door").size.y, Get<BlastDoor>("Blast Door").open));
        Assert.Equal("Lever", Source(2).clip.name);
        Assert.Contains("Finished Saving Data", output);
        // Stepping to x 26 and back to 31 lets the lever be used again; the door grows back to 6
        // and the save records it closed.
        StandAt(26);
        StandAt(31);
        Do("wait 0.4\npress Use\nwait 0.1");
        Assert.Equal((6f, false), (Get<SpriteRenderer>("Blast Door").size.y, Get<BlastDoor>("Blast Door").open));
        Assert.False(JsonUtility.FromJson<SaveData>(File.ReadAllText(Path.Combine(data, "Save.ken"))).blastDoors[0].open);
    }

    [Fact]
    public void ANoteOpensThePanelStopsTimeAndClosesAgain()
    {
        // The note panel opens with its title and picture, hides the HUD and stops time; CloseNote
        // undoes all three.
        StandAt(28);
        Do("press Use");
        Assert.Equal((true, "Day 12", "Note Picture", false, 0f), (Find("Note Panel").activeSelf, Get<TMPro.TextMeshProUGUI>("Note Title").text, Get<Image>("Picture").sprite.name, Find("Health Panel").activeSelf, Time.timeScale));
        Do("click CloseNote");
        Assert.Equal((false, true, 1f), (Find("Note Panel").activeSelf, Find("Health Panel").activeSelf, Time.timeScale));
    }

    [Fact]
    public void AThrowableIsPickedUpAimedWithATrajectoryAndThrown()
    {
        // The held crate sits at the Arms' height; aiming draws a trajectory of more than two
        // points; Fire throws it right at over 5, and after Aim is released it lands past x 50.
        StandAt(45);
        Do("press Use\nwait 0.1");
        Transform crate = Find("Crate").transform;
        Assert.Equal(Find("Arms").transform.position.y, crate.position.y, 2);
        Do(MouseAt(55, 4) + "\nhold Aim\nwait 0.2");
        Assert.True(Get<LineRenderer>("Trajectory(Clone)").positionCount > 2);
        Do("press Fire1\nwait 0.2");
        Assert.True(crate.GetComponent<Rigidbody2D>().velocity.x > 5);
        Do("release Aim\nwait 2");
        Assert.True(crate.position.x > 50);
    }

    [Fact]
    public void AHeavyThrowableIsHeldAboveTheHeadAndCrawlingDropsIt()
    {
        // Walking 0.75 s from x 44 reaches the heavy crate, which is held one unit above the Arms;
        // crouching drops it, clears the thrower and turns its colliders back on.
        StandAt(44);
        Do("axis Horizontal 1\nwait 0.75\naxis Horizontal 0\npress Use\nwait 0.1");
        Transform crate = Find("Heavy Crate").transform;
        Assert.Equal(Find("Arms").transform.position.y + 1, crate.position.y, 2);
        Do("hold Crouch\nwait 0.5");
        Assert.Null(Player.thrower);
        Assert.True(crate.GetComponents<Collider2D>().All(c => c.enabled));
    }

    [Fact]
    public void AHardLandingFromTheLedgeHurtsAndTheHealthBarShowsIt()
    {
        // Walking left off the ledge lands hard, leaving 60..79 health; at 70 health the bar fill
        // is 0.7 and its red is 0.3.
        Run("click New\nwait 0.5\naxis Horizontal -1\nwait 2.5");
        Assert.InRange(Game.health, 60, 79);
        Assert.Equal(Game.health * 0.01f, Get<Image>("Health").fillAmount, 3);
        Assert.Equal(1 - Game.health * 0.01f, Get<Image>("Health").color.r, 3);
    }
}
