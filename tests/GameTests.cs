/*
 * Drives the arena through arena.Run command lines and checks what the scripts do to the shared
 * engine state. Each constructor calls arena.Start, which rebuilds the scene and leaves it paused,
 * so most tests send Play first. Frames are 0.02 s, so frame counts convert to seconds: 50 frames
 * make one second. Tests set script fields such as hp, spawnMin and killed directly to stage
 * cases, and Foe places extra targets.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class: the engine's state is shared, so the tests run one at a time on a fresh scene.
public class GameTests
{
    public GameTests() => arena.Start();

    /// <summary>
    /// Clones the inactive enemy template at (0, 0, z), straight ahead of the player, who starts at
    /// the origin facing +z; the copy is active and has its own slider.
    /// </summary>
    static enemy Foe(float z) => Object.Instantiate(arena.basis.ennemy, new Vector3(0, 0, z), default).GetComponent<enemy>();

    [Fact]
    public void StartsPausedUntilPlay()
    {
        float time = Time.time;
        arena.Run("10 Fire");
        // Time does not move, so the scene is paused before Play, and Fire shoots nothing.
        Assert.Equal(time, Time.time);
        Assert.Empty(Engine.Live<bullet>());
        arena.Run("1 Play");
        Assert.True(Time.time > time);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void MovesAlongForwardAndRightAndTurns()
    {
        var player = arena.player.transform;
        arena.Run("1 Play Mouse=4.5");
        Assert.Equal(90, player.eulerAngles.y, 3);
        arena.Run("50 X=1");
        // After the 90 degree yaw, Turn maps forward to +x and right to -z. So X=1 for 50 frames
        // moves 20 along x, and Y=1 then moves 20 along -z.
        Assert.Equal(20, player.position.x, 3);
        arena.Run("50 Y=1");
        Assert.Equal(-20, player.position.z, 3);
    }

    [Fact]
    public void JumpsOnceAndFalls()
    {
        var rb = arena.player.GetComponent<Rigidbody>();
        arena.Run("1 Play");
        arena.Run("5 Jump");
        float v = rb.velocity.y;
        Assert.True(v > 9 && arena.player.transform.position.y > 0);
        arena.Run("1");
        // Step first takes 9.81 * 0.02 = 0.1962 off, then the release of Jump halves what is left;
        // a second Jump in the air adds nothing but gravity.
        Assert.Equal((v - 0.1962f) / 2, rb.velocity.y, 3);
        v = rb.velocity.y;
        arena.Run("1 Jump");
        Assert.Equal(v - 0.1962f, rb.velocity.y, 3);
        arena.Run("100");
        Assert.Equal(0, arena.player.transform.position.y);
    }

    [Fact]
    public void ShotWaitsForCooldownAndHurtsWhatItHits()
    {
        arena.Run("1 Play");
        arena.Run("100 Fire");
        Assert.Single(Engine.Live<bullet>());
        Assert.Equal(0.4f, arena.player.reload.value, 2);
        arena.Run("60");
        Assert.Empty(Engine.Live<bullet>());
        var foe = Foe(10);
        arena.Run("150 Fire");
        Assert.Equal(70, foe.hp);
        Assert.Empty(Engine.Live<bullet>());
    }

    [Fact]
    public void ChargedShotAfterThirtySeconds()
    {
        arena.basis.gameObject.SetActive(false);
        arena.Run("1 Play");
        arena.Run("1400");
        // The base is off, so no waves come. 1401 frames are 28.02 s of the 30 s charge, and the
        // next 150 frames finish it, so the charged hit adds 300 to a normal 30.
        Assert.Equal(28f / 30, arena.player.ultReload.value, 2);
        var foe = Foe(30);
        foe.hp = 1000;
        foe.player = arena.player.transform;
        arena.Run("150 Fire");
        Assert.Equal(1000 - 30 - 300, foe.hp);
    }

    [Fact]
    public void WaveChasesThePlayer()
    {
        var player = arena.player;
        player.healAmmount = 0;
        arena.basis.spawnMin = 2;
        arena.Run("1 Play");
        arena.Run("505");
        arena.basis.gameObject.SetActive(false);
        var foes = Engine.Live<enemy>();
        Assert.All(foes, e => Assert.Same(player.transform, e.player));
        // Foes spawn within 6 of the base at z = 40.
        Assert.All(foes, e => Assert.InRange(e.transform.position.z, 34, 46));
        foes[0].hp = 50;
        arena.Run("1");
        Assert.Equal(0.5f, foes[0].life.value);
        // Instantiate remapped each copy's life field to the copy's own slider, so the template's
        // slider stays at 0.
        Assert.Equal(0, arena.basis.ennemy.GetComponent<Slider>().value);
        foes[0].hp = 0;
        var before = Engine.all.ToList();
        arena.Run("2");
        var explosion = Assert.Single(Engine.all.Except(before));
        Assert.Equal("1/10", player.kill.text);
        arena.Run("600");
        Assert.DoesNotContain(explosion, Engine.all);
        Assert.Empty(Engine.Live<enemy>());
        // healAmmount is 0, so each foe still alive after the killed one costs 20 hp by the time
        // none is left.
        Assert.Equal(100 - 20 * (foes.Count - 1), player.hp, 3);
        Assert.True(player.GetComponent<AudioSource>().played);
    }

    [Fact]
    public void StandingInTheBaseDestroysIt()
    {
        arena.Run("1 Play");
        arena.Run("250");
        Assert.Equal(0.5f, arena.basis.nextWave.value, 2);
        // z = 36 is 4 from the base centre, inside the base's radius of 5 plus the player's 1, so
        // the trigger fires every frame.
        arena.player.transform.position = new Vector3(0, 0, 36);
        var before = Engine.all.ToList();
        arena.Run("210");
        Assert.False(arena.basis.gameObject.activeSelf);
        Assert.Single(Engine.all.Except(before));
        arena.Run("500");
        Assert.Empty(Engine.Live<enemy>());
    }

    [Fact]
    public void HealsAndPickupComesBack()
    {
        var player = arena.player;
        arena.Run("1 Play");
        player.hp = 50;
        arena.Run("1");
        Assert.Equal(50.02f, player.hp, 3);
        Assert.Equal(0.5f, player.life.value, 3);
        Assert.Equal(0.5f, player.damageMat.GetFloat("_dark"), 3);
        player.transform.position = arena.heal.transform.position;
        arena.Run("1");
        // The pickup adds 30 on top of the frame's 0.02 regeneration: 50.02 + 30 + 0.02 = 80.04.
        Assert.Equal(80.04f, player.hp, 3);
        Assert.False(arena.heal.activeSelf);
        arena.Run("505");
        Assert.True(arena.heal.activeSelf);
        Assert.Equal(new Vector3(15, 0, 5), arena.heal.transform.position);
        player.hp = 95;
        player.transform.position = arena.heal.transform.position;
        arena.Run("1");
        Assert.Equal(100, player.hp);
    }

    [Fact]
    public void BorderShrinksAndHurtsOutside()
    {
        var player = arena.player;
        arena.Run("1 Play");
        arena.Run("49");
        // 50 frames, one second, shrink the border from 125 by 0.2.
        Assert.Equal(124.8f, player.boderSize, 3);
        Assert.Equal(player.boderSize, player.border.localScale.x);
        player.hp = 50;
        // x = 63 lies past half of the 124.8 border, 62.4; one frame there costs a net 0.08 hp.
        player.transform.position = new Vector3(63, 0, 0);
        arena.Run("1");
        Assert.Equal(49.92f, player.hp, 3);
    }

    [Fact]
    public void LosesAndRestarts()
    {
        arena.Run("1 Play");
        arena.player.hp = 0;
        arena.Run("1");
        Assert.Equal("YOU LOSE\nPresse Enter to restart", arena.player.text.text);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, arena.player.damageMat.GetFloat("_softness"));
        arena.Run("1 Enter");
        float time = Time.time;
        // Enter reloads the scene at the end of its frame, and arena.player now names the new
        // player. The new scene is paused again, so time stays the same.
        arena.Run("1");
        Assert.Equal(100, arena.player.hp);
        Assert.Equal("0/10", arena.player.kill.text);
        Assert.Equal(time, Time.time);
    }

    [Fact]
    public void WinsWhenTwoKillsPassTheCount()
    {
        arena.Run("1 Play");
        // Nine kills plus two at once make 11, past the count of 10.
        arena.player.killed = 9;
        foreach (var foe in new[] { Foe(20), Foe(25) })
        {
            foe.player = arena.player.transform;
            foe.hp = 0;
        }
        arena.Run("2");
        Assert.Equal("YOU WIN\nPresse Enter to restart", arena.player.text.text);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void EachWaveHasSpawnMinEnemies()
    {
        arena.basis.spawnMin = 3;
        arena.basis.spawnMax = 4;
        arena.Run("1 Play");
        for (int wave = 0; wave < 2; wave++)
        {
            arena.Run("505");
            var foes = Engine.Live<enemy>();
            // Earlier foes are hidden, so each count is one wave's spawn: exactly spawnMin, 3.
            Assert.Equal(3, foes.Count);
            foes.ForEach(e => e.gameObject.SetActive(false));
        }
    }

    [Fact]
    public void ShowsTheFrameRate()
    {
        arena.Run("1");
        Assert.Equal("FPS : 60", arena.fps.text);
        arena.Run("1 Play");
        Assert.Equal("FPS : 50", arena.fps.text);
    }
}
