/*
 * Checks enemies, the boss, the old boss, the dead boss's dialog and destroyables in LEVEL 1. Each
 * test puts the player at an x position with StandAt, runs waits or presses through Do, and then
 * asserts on the game state or the printed output. DoWithin is used wherever an attack setup could
 * keep a wait from ending.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets._2D;
using Xunit;

// Enemies, bosses, the dead boss's dialog, destroyables.
public class EnemyTests : GameTest
{
    /// <summary>
    /// The object named "Enemy" is whichever one Scenes.Find returns.
    /// </summary>
    static Enemy First => Get<Enemy>("Enemy");

    [Fact]
    public void AnEnemySeesThePlayerAlertsTheOthersChasesAndHitsInMelee()
    {
        // At x 63 the enemy sees the player: after 0.1 s both the first and the last live enemy
        // have a cooldown in 490..600 and the first moves left; about 6 s later the melee message,
        // printed as "Somthing has hit the player!", appears.
        StandAt(63);
        Do("wait 0.1");
        Enemy other = Scenes.Live().Select(o => o.GetComponent<Enemy>()).Last(e => e != null);
        Assert.InRange(First.cooldown, 490, 600);
        Assert.InRange(other.cooldown, 490, 600);
        Assert.True(First.GetComponent<Rigidbody2D>().velocity.x < 0);
        Do("wait 4");
        Assert.Contains("Somthing has hit the player!", Do("wait 2"));
        Assert.True(Game.health < 100);
    }

    [Fact]
    public void AWallBetweenHidesThePlayer()
    {
        // At x 60 a wall stands between them, so after 1 s the enemy still has cooldown 0 and
        // stays at x 72.
        StandAt(60);
        Do("wait 1");
        Assert.Equal((0, 72f), (First.cooldown, First.transform.position.x));
    }

    [Fact]
    public void AnEnemyBulletThatReachesThePlayerDamagesIt()
    {
        // At x 62 the damage comes from a shot: "Enemy Attack" is printed but the melee message is
        // not.
        StandAt(62);
        string output = Do("wait 3.5");
        Assert.Contains("Enemy Attack", output);
        Assert.DoesNotContain("Somthing has hit the player!", output);
        Assert.True(Game.health < 100);
    }

    [Fact]
    public void AnEnemyBulletHitsNothingOnThePathBehindIt()
    {
        // The bullet starts at x 5 and is pushed right; after 0.3 s the player is moved to x 7,
        // which the bullet has already passed, so health stays 100.
        StandAt(20);
        GameObject bullet = Object.Instantiate(First.bulletPrefab, new Vector3(5, 1), Quaternion.identity);
        bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(15, 0), ForceMode2D.Impulse);
        bullet.GetComponent<EnemyBullet>().damage = 10;
        Do("wait 0.3");
        Find("Player").transform.position = new Vector3(7, 0);
        Do("wait 0.1");
        Assert.Equal(100, Game.health);
    }

    [Fact]
    public void AnEnemyWithNoMeleeAttackGoesOnWhenClose()
    {
        // With its melee attacks removed and the player close, the enemy has to carry on; DoWithin
        // fails instead of hanging.
        StandAt(20);
        First.attacks.RemoveAll(a => a.type == Enemy.AttackType.Melee);
        Find("Player").transform.position = new Vector3(70.5f, 0);
        DoWithin(10, "wait 1");
    }

    [Fact]
    public void DamageShowsOnTheBarAndAnEnemyDiesWithItsCollidersOff()
    {
        // Damage 20 sets the bar value to 0.3, and after one frame child 2's sprite is that wide;
        // 30 more destroys the enemy, so the reference compares equal to null and no collider on
        // the body or on child 0 is left enabled.
        StandAt(40);
        Enemy enemy = First;
        GameObject body = enemy.gameObject;
        enemy.Damage(20);
        Assert.Equal(0.3f, body.GetComponent<HealthBar>().healthDisplay, 3);
        Do("wait 0.1");
        Assert.Equal(0.3f, body.transform.GetChild(2).GetComponent<SpriteRenderer>().size.x, 3);
        enemy.Damage(30);
        Do("wait 0.1");
        Assert.True(enemy == null);
        Assert.False(body.GetComponents<Collider2D>().Concat(body.transform.GetChild(0).GetComponents<Collider2D>()).Any(c => c.enabled));
    }

    [Fact]
    public void TheBossChasesAndAttacksFromAfar()
    {
        // From x 88 the boss closes in and completes a ranged attack, never a melee one.
        StandAt(88);
        string output = Do("wait 6");
        Assert.Matches("Boss Completed Attack (Laser|Projectile|Summon)", output);
        Assert.DoesNotContain("Attack Melee", output);
        Assert.True(Get<Boss>("Boss").transform.position.x < 99);
    }

    [Fact]
    public void TheBossFightsInMeleeWhenClose()
    {
        // At x 97.5 the boss is close enough for melee.
        StandAt(97.5f);
        Assert.Contains("Boss Completed Attack Melee", Do("wait 2"));
        Assert.True(Game.health < 100);
    }

    [Fact]
    public void ABossWithNoAttackForTheDistanceChasesWithoutOne()
    {
        // The full list is kept so that both subsets can be built: melee only with the player far
        // away, then ranged only with the player 2.5 away; neither may complete an attack or hang.
        StandAt(88);
        Boss boss = Get<Boss>("Boss");
        List<Attack> attacks = boss.attacks;
        boss.attacks = attacks.FindAll(a => a.type == Boss.AttackType.Melee);
        Assert.DoesNotContain("Boss Completed Attack", DoWithin(10, "wait 2"));
        Assert.True(boss.transform.position.x < 99);
        boss.attacks = attacks.FindAll(a => a.type != Boss.AttackType.Melee);
        Find("Player").transform.position = boss.transform.position - new Vector3(2.5f, 0);
        Assert.DoesNotContain("Boss Completed Attack", DoWithin(10, "wait 1"));
    }

    [Fact]
    public void AHealerInReachHealsTheBossWithABeam()
    {
        // From health 50 the healer raises the boss to 52..56 in 2 s, and its beam's second point
        // sits at the boss's x.
        StandAt(20);
        Boss boss = Get<Boss>("Boss");
        boss.health = 50;
        Do("wait 2");
        Assert.InRange(boss.health, 52, 56);
        Assert.Equal(boss.transform.position.x, Get<LineRenderer>("Boss Healer").GetPosition(1).x, 2);
    }

    [Fact]
    public void AtZeroTheBossTurnsIntoTheDeadBossAndKillsTheEnemiesAround()
    {
        // An extra enemy is placed at x 95, near the boss, so the boss's death can be seen killing
        // it.
        StandAt(20);
        Enemy near = Object.Instantiate(Game.enemyPrefabs[0], new Vector3(95, 0), Quaternion.identity).GetComponent<Enemy>();
        Do("wait 0.1");
        Get<Boss>("Boss").Damage(100);
        Do("wait 0.1");
        Assert.True(near == null);
        Assert.NotNull(Find("Dying Boss"));
        Assert.Equal(Find("Dying Boss").transform, Get<Camera2DFollow>("Main Camera").target);
    }

    [Fact]
    public void TheOldBossTracksThePlayerMovesInAndFiresItsPatterns()
    {
        // The laser child turns towards the player (z in 180..270); within 12 s the boss moves
        // left of x 124 and logs patterns 0, 1 and 2.
        StandAt(116);
        Transform laser = Find("Old Boss").transform.GetChild(0);
        Do("wait 0.1");
        Assert.InRange(laser.rotation.eulerAngles.z, 180, 270);
        string output = Do("wait 12");
        Assert.True(Find("Old Boss").transform.position.x < 124);
        foreach (int pattern in new[] { 0, 1, 2 }) Assert.Contains("Boss performed attack #0, " + pattern, output);
        Assert.True(Game.health < 100);
    }

    [Fact]
    public void TheOldBossEndsItsCirclingPatternsWhenTheirSpreadIsLeftAtZero()
    {
        // Each circling pattern runs alone with a default spread and must end within 20 s.
        StandAt(20);
        BossOld old = Get<BossOld>("Old Boss");
        foreach (int pattern in new[] { 2, 1 })
        {
            old.attacks = new List<AttackOld> { new AttackOld { type = 0, id = pattern, damage = 1, delay = 1 } };
            Find("Player").transform.position = new Vector3(116, 0);
            Assert.Contains("Boss performed attack #0, " + pattern, DoWithin(20, "wait 5"));
        }
    }

    [Fact]
    public void TheOldBossBarShrinksAndItBreaksIntoPiecesAtZero()
    {
        // The first 100 damage halves the bar; the second replaces the old boss with shell and
        // core clones.
        StandAt(20);
        BossOld old = Get<BossOld>("Old Boss");
        old.Damage(100);
        Assert.Equal(0.5f, old.GetComponent<HealthBar>().healthDisplay, 3);
        old.Damage(100);
        Do("wait 0.1");
        Assert.Null(Find("Old Boss"));
        Assert.NotNull(Find("Old Boss Shell(Clone)"));
        Assert.NotNull(Find("Old Boss Core(Clone)"));
    }

    /// <summary>
    /// Kills the boss from x 90 and returns the Dying Boss that takes its place.
    /// </summary>
    static DeadBoss KillTheBoss()
    {
        StandAt(90);
        Get<Boss>("Boss").Damage(100);
        Do("wait 0.1");
        return Get<DeadBoss>("Dying Boss");
    }

    /// <summary>
    /// Null while no speech bubble exists.
    /// </summary>
    static string Bubble => Get<SpeechBubble>("Speech Bubble(Clone)")?.text.text;

    [Fact]
    public void TheDeadBossSaysItsLinesAndSparingItEndsTheTalk()
    {
        // The lines come at 0 s and 2 s and the answers after 4.2 s; sparing sets reputation 1 and
        // clears the answers, and within 12 s the game saves, the camera goes back to the player
        // and no boss kill is counted.
        KillTheBoss();
        Assert.Equal("You have beaten me.", Bubble);
        Do("wait 2");
        Assert.Equal("What will you do now?", Bubble);
        Do("wait 2.2");
        Assert.Equal(("What will you do now?", "1. Spare it", "2. Finish it"), (Bubble, Get<TMPro.TextMeshProUGUI>("Answer 1").text, Get<TMPro.TextMeshProUGUI>("Answer 2").text));
        Do("press 1\nwait 0.1");
        Assert.Equal(("Thank you. I will not forget this.", 1, ""), (Bubble, Game.reputation, Get<TMPro.TextMeshProUGUI>("Answer 1").text));
        string output = Do("wait 12");
        Assert.Contains("Started save from dying boss", output);
        Assert.Equal((0, Find("Player").transform), (Game.bossesKilled, Get<Camera2DFollow>("Main Camera").target));
        Assert.Null(Find("Dying Boss"));
    }

    [Fact]
    public void FinishingTheDeadBossSaysItsLastLineAndCountsABossKilled()
    {
        // Answer 2 after 4.5 s gives the last line and one boss kill; reputation -1 is also found
        // in Save.ken.
        KillTheBoss();
        Do("wait 4.5\npress 2\nwait 2.6");
        Assert.Equal(("You... will regret... this.", 1), (Bubble, Game.bossesKilled));
        Assert.Contains("Started save from dying boss", Do("wait 6"));
        Assert.Equal(-1, Game.reputation);
        Assert.Equal(-1, JsonUtility.FromJson<SaveData>(System.IO.File.ReadAllText(System.IO.Path.Combine(data, "Save.ken"))).player.reputation);
        Assert.Null(Find("Dying Boss"));
    }

    [Fact]
    public void ShootingTheDeadBossFinishesIt()
    {
        // Gun 0 with a full clip, 4 units left of the dying boss: a shot while it is still talking
        // counts nothing, a shot after 4 s finishes it, and a shot 0.5 s later leaves the count at
        // 1.
        KillTheBoss();
        Game.gun = 0;
        Game.ammoInClip = 8;
        Vector3 at = Find("Dying Boss").transform.position;
        Find("Player").transform.position = at - new Vector3(4, 0);
        Do("press 2\nwait 0.1\n" + MouseAt(at.x, 1) + "\nhold Aim\nwait 0.4\npress Fire1\nwait 0.1");
        Assert.Equal(0, Game.bossesKilled);
        Do("wait 4\npress Fire1\nwait 0.1");
        Assert.Equal(("You... will regret... this.", 1), (Bubble, Game.bossesKilled));
        Do("wait 0.5\npress Fire1\nwait 0.1");
        Assert.Equal(1, Game.bossesKilled);
    }

    [Fact]
    public void AnExplosiveDestroyableHurtsWhatIsAroundPushesBodiesAndIsGone()
    {
        // Damage 5 sets the barrel's bar to 0.15; 15 more makes it explode, which takes the player
        // to 80, removes the barrel and the wooden box, leaves an Explosion clone and pushes the
        // crate left.
        StandAt(50);
        Get<Destroyable>("Barrel").Damage(5);
        Assert.Equal(0.15f, Get<HealthBar>("Barrel").healthDisplay, 3);
        string output = Do("wait 0.1");
        Get<Destroyable>("Barrel").Damage(15);
        output = Do("wait 0.1");
        Assert.Equal(80, Game.health);
        Assert.Null(Find("Barrel"));
        Assert.Null(Find("Wooden Box"));
        Assert.NotNull(Find("Explosion(Clone)"));
        Assert.True(Find("Crate").GetComponent<Rigidbody2D>().velocity.x < 0);
    }
}
