/*
 * Checks the HUD texts and loading slider, the health bars of bosses and destroyables, the
 * mouse-to-world marker, the tiled texture, the demo wheel and MaterialFactory. Most tests run one
 * frame or a short wait and then read component values found by object name.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

// The HUD, health bars, mouse position, tiled texture, demo wheel, material factory.
public class OtherTests : GameTest
{
    /// <summary>
    /// Text of the named TextMeshProUGUI object.
    /// </summary>
    static string Text(string name) => Get<TMPro.TextMeshProUGUI>(name).text;

    [Fact]
    public void TheHudShowsKeysReputationAndTheLoadingProgress()
    {
        // Walking right from x 158.2 starts the level load, and the slider passes 0.3 within 0.08
        // s.
        StandAt(158.2f);
        (Game.keys, Game.specialKeys, Game.reputation) = (2, 1, -3);
        Do("wait 0.1");
        Assert.Equal(("x 2", "x 1", "-3"), (Text("Keys"), Text("Special Keys"), Text("Reputation")));
        Do("axis Horizontal 1\nwait 0.08");
        Assert.InRange(Get<Slider>("Loading Progress").value, 0.3f, 1);
    }

    [Fact]
    public void HealthBarsOfBossesAndDestroyablesFollowTheirHealth()
    {
        // The boss bar is child 3 and the box bar child 0; both widths follow after one frame.
        StandAt(20);
        Get<Boss>("Boss").Damage(40);
        Get<Destroyable>("Wooden Box").Damage(15);
        Do("wait 0.1");
        Assert.Equal(1.2f, Find("Boss").transform.GetChild(3).GetComponent<SpriteRenderer>().size.x, 3);
        Assert.Equal(0.15f, Find("Wooden Box").transform.GetChild(0).GetComponent<SpriteRenderer>().size.x, 3);
    }

    [Fact]
    public void MousePosFollowsTheMouseInTheWorld()
    {
        // The top-right screen corner maps to the camera's x plus 8·16/9 and to y 8, the same
        // scale MouseAt uses.
        StandAt(10);
        Do("mouse 1920 1080\nwait 0.1");
        Assert.Equal(10 + 8 * 16f / 9, Find("MousePos").transform.position.x, 2);
        Assert.Equal(8, Find("MousePos").transform.position.y, 2);
    }

    [Fact]
    public void TheTiledTextureStepsThroughItsTiles()
    {
        // A 2×2 tile grid: offset (0.5, 0), then (0, 0.5) after 0.1 s, then (0, 0) after 0.2 s
        // more.
        Run("");
        Material tiles = Get<Renderer>("Tiled Texture").sharedMaterial;
        Assert.Equal(new Vector2(0.5f, 0.5f), tiles.GetTextureScale("_MainTex"));
        Assert.Equal(new Vector2(0.5f, 0), tiles.GetTextureOffset("_MainTex"));
        Do("wait 0.1");
        Assert.Equal(new Vector2(0, 0.5f), tiles.GetTextureOffset("_MainTex"));
        Do("wait 0.2");
        Assert.Equal(new Vector2(0, 0), tiles.GetTextureOffset("_MainTex"));
    }

    [Fact]
    public void TheArrowsSpinTheWheelAndItsMotionAmountIsClamped()
    {
        // Holding Up raises the motion amount to 0.1 in 0.2 s; after 3 s it stays at 0.25 while
        // the wheel spins at -100; Down takes it to -0.1.
        Run("hold UpArrow\nwait 0.2");
        Material motion = Get<Renderer>("Motion Vectors").material;
        int id = Shader.PropertyToID("_MotionAmount");
        Assert.Equal(0.1f, motion.GetFloat(id), 2);
        Do("wait 3");
        Assert.Equal((0.25f, -100f), (motion.GetFloat(id), Get<Rigidbody>("Wheel").angularVelocity.x));
        Do("release UpArrow\nhold DownArrow\nwait 2.2");
        Assert.Equal(-0.1f, motion.GetFloat(id), 2);
    }

    [Fact]
    public void MaterialFactoryCachesOneNamedMaterialPerShaderAndDisposesThem()
    {
        // One material per shader name, named "PostFX - Bloom" with DontSave; an unknown shader
        // throws ArgumentException and Dispose destroys what was made.
        Run("");
        var factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal(("PostFX - Bloom", HideFlags.DontSave), (bloom.name, bloom.hideFlags));
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Uber Shader"));
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        factory.Dispose();
        Assert.True(bloom == null);
    }
}
