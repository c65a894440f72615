/*
 * Checks the menus and the save flow: new game, continue, save file contents, graphics settings
 * saved at quit and applied at the next start, pause, notes, the next-level area, death and music.
 * Run starts a fresh program; Do continues the running one. Save.ken and Settings.json are read
 * from the temporary data folder that GameTest sets up.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Menus, saving, continuing, settings, pause, next level, death, music.
public class MenuTests : GameTest
{
    /// <summary>
    /// The save file lives in the test's temporary data folder.
    /// </summary>
    string SaveFile => File.ReadAllText(Path.Combine(data, "Save.ken"));

    [Fact]
    public void NewGameLoadsLevelOneWithAFreshPlayerAndFadesIn()
    {
        // A second New, started from the pause menu, sets reputation and the clip back to 0 even
        // though they were changed by hand.
        Run("click New\nwait 0.5");
        Assert.Equal("LEVEL 1", SceneManager.GetActiveScene().name);
        Assert.Equal((100, 0, -1, 0), (Game.health, Game.keys, Game.gun, Player.equipped));
        Assert.True(Find("Fade").activeSelf);
        Do("wait 2");
        Assert.False(Find("Fade").activeSelf);
        (Game.reputation, Game.ammoInClip) = (2, 8);
        Do("press Cancel\nclick MainMenu\nwait 0.5\nclick New\nwait 0.5");
        Assert.Equal((0, 0), (Game.reputation, Game.ammoInClip));
    }

    [Fact]
    public void ACommandWithoutItsNameOrNumberIsToldAndTheGameGoesOn()
    {
        // "axis Horizontal", "wait x" and "mouse 3" each lack or garble a number, so the message
        // appears three times, and the program still reaches LEVEL 1.
        string output = Run("click\naxis Horizontal\nwait x\nmouse 3\nclick New\nwait 0.5");
        Assert.Contains("No button '' here", output);
        Assert.Equal(3, output.Split("Missing or bad number in:").Length - 1);
        Assert.Equal("LEVEL 1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SaveWritesPlayerAndSceneAndLeavesTakenItemsOut()
    {
        // Only the first Save click happens while the pause menu is open; after unpausing, the
        // second finds no button.
        Run("click New\nwait 0.5\naxis Horizontal 1\nwait 0.35\naxis Horizontal 0\npress Use\npress Cancel\nclick Save\npress Cancel\nclick Save");
        // Pausing again shows the menu, so this Save writes the file.
        Assert.Contains("Pause Menu", Do("press Cancel\nshow"));
        Do("click Save");
        SaveData save = JsonUtility.FromJson<SaveData>(SaveFile);
        // The key that was picked up is in the player data, and the taken item (id 0) is not among
        // the 11 items.
        Assert.Equal((1, "LEVEL 1"), (save.player.keys, save.player.scene));
        Assert.Equal(11, save.items.Count);
        Assert.DoesNotContain(save.items, i => i.id == 0);
        Assert.Equal((2, 1, 3, 1, 3, 2, 1, 1), (save.enemies.Count, save.bosses.Count, save.destroyables.Count, save.blastDoors.Count, save.doors.Count, save.throwables.Count, save.objects.Count, save.instantiatedObjects.Count));
    }

    [Fact]
    public void ContinueRestoresTheSavedSceneAndPlayer()
    {
        // The lever at x 31 opens the blast door; health and the enemy's health are changed by
        // hand before saving, so the load can be checked against them.
        StandAt(31);
        Do("press Use\nwait 0.1");
        Game.health = 60;
        Find("Enemy").GetComponent<Enemy>().health = 7;
        Do("press Cancel\nclick Save\nwait 0.1\npress Cancel\nclick MainMenu\nwait 0.5\nclick Load\nwait 0.5");
        Assert.Equal(("LEVEL 1", 60), (SceneManager.GetActiveScene().name, Game.health));
        Assert.Equal(31, Find("Player").transform.position.x, 1);
        // The door comes back open with height 1, the enemy keeps 7 health and no Key object is
        // left.
        Assert.True(Get<BlastDoor>("Blast Door").open);
        Assert.Equal(1, Get<SpriteRenderer>("Blast Door").size.y);
        Assert.Contains(Scenes.Live(), o => o.GetComponent<Enemy>()?.health == 7);
        Assert.Null(Find("Key"));
    }

    [Fact]
    public void ContinueWithNoSaveStartsANewGame()
    {
        // With no save file, Load starts a normal new game: full health, loading off, key present.
        Run("click Load\nwait 0.5");
        Assert.Equal(("LEVEL 1", 100, false), (SceneManager.GetActiveScene().name, Game.health, Game.loading));
        Assert.NotNull(Find("Key"));
    }

    [Fact]
    public void QuitSavesTheSettingsAndEndsTheProgram()
    {
        // Quit ends the loop, so the "show" after it never runs.
        string output = Run("click Quit\nshow");
        Assert.True(File.Exists(Path.Combine(data, "Settings.json")));
        Assert.DoesNotContain("Scene:", output);
    }

    [Fact]
    public void GraphicsSettingsChangeTheProfileAndAreAppliedAtTheNextStart()
    {
        // "click name value" passes the value to the button; the engine values are then cleared by
        // hand, so the fresh Run can only get them back from Settings.json.
        Run("click Vignette\nclick Brightness 0.4\nclick PixelLights 8");
        Assert.Equal("VIGNETTE: False", Get<GraphicsMenuManager>("Graphics").text[1].text);
        Assert.Equal((0.4f, 8), (RenderSettings.ambientLight.r, QualitySettings.pixelLightCount));
        Do("click Quit");
        RenderSettings.ambientLight = Color.black;
        QualitySettings.pixelLightCount = 1;
        Run("");
        PostProcessingProfile profile = Get<GraphicsMenuManager>("Graphics").profile;
        Assert.Equal((true, false, true), (profile.dithering.enabled, profile.vignette.enabled, profile.bloom.enabled));
        Assert.Equal((0.4f, 8), (RenderSettings.ambientLight.r, QualitySettings.pixelLightCount));
    }

    [Fact]
    public void PauseStopsTimeAndHidesTheHudUntilResumed()
    {
        // Cancel toggles the pause: time 0 with the HUD hidden, then back again; going to MainMenu
        // from the pause sets the camera's Skip flag.
        StandAt(5);
        Do("press Cancel");
        Assert.Equal((0f, false, true), (Time.timeScale, Find("Health Panel").activeSelf, Find("Pause Menu").activeSelf));
        Do("press Cancel");
        Assert.Equal((1f, true, false), (Time.timeScale, Find("Health Panel").activeSelf, Find("Pause Menu").activeSelf));
        Do("press Cancel\nclick Resume");
        Assert.Equal((1f, true), (Time.timeScale, Find("Health Panel").activeSelf));
        Do("press Cancel\nclick MainMenu\nwait 0.5");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Get<Animator>("Main Camera").GetBool("Skip"));
    }

    [Fact]
    public void ANoteOpenWhenPausingStaysOpenAfter()
    {
        // Pausing hides an open note, and unpausing brings it back with time still stopped.
        StandAt(28);
        Do("press Use\npress Cancel");
        Assert.False(Find("Note Panel").activeSelf);
        Do("press Cancel");
        Assert.Equal((true, 0f, false), (Find("Note Panel").activeSelf, Time.timeScale, Find("Health Panel").activeSelf));
    }

    [Fact]
    public void WalkingIntoTheNextLevelAreaLoadsLevelTwoAtItsStart()
    {
        // Saving and loading near x 156 comes first; walking right then fades to black and loads
        // LEVEL 2 with the player on the ground.
        StandAt(156);
        Do("press Cancel\nclick Save\npress Cancel\nclick MainMenu\nwait 0.5\nclick Load\nwait 0.5\naxis Horizontal 1\nwait 0.3");
        Assert.Equal(Color.black.r, Get<Image>("Fade").color.r);
        Assert.True(Find("Fade").activeSelf);
        Do("wait 0.5\naxis Horizontal 0\nwait 0.5");
        Assert.Equal("LEVEL 2", SceneManager.GetActiveScene().name);
        Assert.Equal(0, Find("Player").transform.position.y, 2);
    }

    [Fact]
    public void DeathSlowsTimeAndLoadsTheLastSave()
    {
        // With 20 health, the hard landing to the left kills the player: time runs at 0.3, and 2 s
        // later the save at x 0 is back with 100 health.
        StandAt(0);
        Do("press Cancel\nclick Save");
        Game.health = 20;
        string output = Do("axis Horizontal -1\nwait 2\naxis Horizontal 0");
        Assert.Contains("YOU DIED", output);
        Assert.Equal(0.3f, Time.timeScale);
        Do("wait 2");
        Assert.Equal((100, 1f), (Game.health, Time.timeScale));
        Assert.Equal(0, Find("Player").transform.position.x, 1);
    }

    [Fact]
    public void MusicPlaysARandomTrackAndAnotherWhenItEnds()
    {
        // Waiting out the clip length plus 0.1 s checks that the next track starts.
        Run("");
        AudioSource music = Get<AudioSource>("Music");
        Assert.True(music.isPlaying);
        Do("wait " + (music.clip.length + 0.1f));
        Assert.True(music.isPlaying);
    }
}
