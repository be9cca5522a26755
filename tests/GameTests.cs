// The jobs of the game, played through the example's scenes on the stand-in's frame loop.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    /// <summary>
    /// Console is global, so each test points it at its own writer; Engine's frame count is static
    /// and keeps rising across tests, which is why time is read as an offset.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    // Each test starts as a user does: Main Menu, then StartGame.
    public GameTests()
    {
        // Load builds Main Menu in one frame and StartGame loads SampleScene in another, so every
        // test starts in a freshly built SampleScene whose Start messages come with the next
        // frame.
        Console.SetOut(output);
        Program.Load();
        Program.Do("StartGame");
    }

    static GameObject[] Enemies() => GameObject.FindGameObjectsWithTag("Enemy");

    static Projectile[] Bullets() => GameObject.Find("Board").GetComponent<Board>().projectiles.Select(g => g.GetComponent<Projectile>()).ToArray();

    static Vector2 At(string name) => GameObject.Find(name).transform.position;

    // The player's hp as the icons show it, w for white and g for grey.
    static string Icons() => string.Concat(Enumerable.Range(1, 3).Select(i => GameObject.Find("Hp " + i).GetComponent<Image>().color.r == 1 ? 'w' : 'g'));

    int Count(string line) => output.ToString().Split('\n').Count(l => l == line);

    // Fires the scene's own bullet prefab from a spot, as Player and Enemy do.
    static Projectile Fire(Vector2 at, bool isEnemyProjectile, int damage = 1)
    {
        Projectile p = Object.Instantiate(Program.bullet).GetComponent<Projectile>();
        (p.transform.position, p.isEnemyProjectile, p.damage) = (at, isEnemyProjectile, damage);
        return p;
    }

    // Kills every enemy with two bullets that hit in the same frame.
    static void Kill()
    {
        Enemies().ToList().ForEach(e => { Fire(e.transform.position, false, 99); Fire(e.transform.position, false, 99); });
        Program.Do("1");
    }

    static void Move(string keys, float x, float y)
    {
        Program.Do(keys);
        Program.Do("1");
        // Rounded to three places to absorb float drift: 30 frames at movementSpeed 5 cover 30 × 5
        // / 60 = 2.5 on each axis held.
        Assert.Equal((x, y), ((float)Math.Round(At("Player").x, 3), (float)Math.Round(At("Player").y, 3)));
    }

    [Fact]
    public void MenuButtonsLoadTheirScenesAndQuitEndsTheProgram()
    {
        Console.SetIn(new StringReader("StartGame\nMainMenu\nQuit\n60\n"));
        float time = Time.time;
        Program.Main();
        // Main calls Load again, so Main Menu loads three times (constructor, Main, the MainMenu
        // click) and SampleScene twice; Quit stops the loop before "60" is read, leaving four
        // frames.
        Assert.Equal((3, 2, 1), (Count("scene loaded: Main Menu"), Count("scene loaded: SampleScene"), Count("quit")));
        Assert.Equal(time + 4 * Time.deltaTime, Time.time, 4);
    }

    [Fact]
    public void WavesComeASecondApartThenTheWinPanelShows()
    {
        Program.Do("60");
        for (int wave = 1; wave <= 4; wave++)
        {
            Assert.Empty(Enemies());
            // Each pass spends Kill's frame, 59 frames and this one, and the next wave must be
            // there by the end of it.
            Program.Do("1");
            Assert.Equal("Wave " + wave + "/4", GameObject.Find("Wave Text").GetComponent<TextMeshProUGUI>().text);
            Assert.NotEmpty(Enemies());
            Kill();
            Program.Do("59");
        }
        Assert.Null(GameObject.Find("Win Panel"));
        Program.Do("1");
        Assert.NotNull(GameObject.Find("Win Panel"));
    }

    [Fact]
    public void EveryFourthWaveBringsAnHpPickupThatHealsUpToMaxhpOrGoesAfterTenSeconds()
    {
        Program.Do("61");
        for (int wave = 1; wave <= 4; wave++)
        {
            Assert.Equal(wave == 4, GameObject.Find("Hp(Clone)") != null);
            Kill();
            Program.Do("60");
        }
        // Twelve frames up at 5 units a second move the player 1, from y -3 onto the pickup at (0,
        // -2), which is gone afterwards.
        Program.Do("12 w");
        Assert.Null(GameObject.Find("Hp(Clone)"));
        // An enemy bullet on the player costs one hp; the pickup cloned next sits on the player
        // and restores it to three.
        Fire(At("Player"), true);
        Program.Do("1");
        Assert.Equal("wwg", Icons());
        Object.Instantiate(Program.hpPickup);
        Program.Do("1");
        Assert.Equal("www", Icons());
        // Twenty frames left move about 1.67, beyond the 0.6 sum of the two radii, so the next
        // pickup is not touched and lasts 600 frames, ten seconds.
        Program.Do("20 a");
        Object.Instantiate(Program.hpPickup);
        Program.Do("600");
        Assert.NotNull(GameObject.Find("Hp(Clone)"));
        Program.Do("1");
        Assert.Null(GameObject.Find("Hp(Clone)"));
    }

    [Fact]
    public void WasdMoveThePlayerAtMovementSpeedInsideThePlayAreaSlowedWhileLeftShiftIsHeld()
    {
        Move("30 w,d", 2.5f, -0.5f);
        // Shift is pressed a frame early; with shiftSlowdown 2 the next 30 frames cover 1.25 per
        // axis, from (2.5, -0.5) to (1.25, -1.75).
        Program.Do("1 left shift");
        Move("30 s,a,left shift", 1.25f, -1.75f);
        Move("30 d", 3.75f, -1.75f);
        Program.Do("200 s,a");
        // The bounds let the player stand up to one frame's step, 5 / 60 = 1/12, past the edges at
        // -8.2 and -4.5.
        Assert.InRange(At("Player").x, -8.2f - 1 / 12f, -8.2f);
        Assert.InRange(At("Player").y, -4.5f - 1 / 12f, -4.5f);
        Program.Do("300 w,d");
        Assert.InRange(At("Player").x, 8.2f, 8.2f + 1 / 12f);
        Assert.InRange(At("Player").y, 4f, 4f + 1 / 12f);
    }

    [Fact]
    public void SpaceFiresUpwardAtShotSpeedAtMostOncePerAttackRateWithTheShootSound()
    {
        Program.Do("20");
        Program.Do("60 space");
        // With attackRate 0.25, one shot per 15 frames gives 4 in 60 held frames; the first bullet
        // has moved for 58 frames at 10 units a second.
        Assert.Equal(4, Count("sound: Shoot"));
        Assert.All(Bullets(), p => Assert.Equal(new Vector2(0, 10), p.vel));
        Assert.Equal(-3 + 58 * 10 / 60f, Bullets()[0].transform.position.y, 3);
    }

    [Fact]
    public void PlayerBulletsDamageAndFlashAnEnemyAndKillItAtHpZero()
    {
        Program.Do("62");
        Enemy enemy = Enemies().Single().GetComponent<Enemy>();
        Fire(enemy.transform.position, false);
        Fire(enemy.transform.position, true);
        Program.Do("1");
        // hp drops from 3 to 2, alpha flashes to 55/255 and one hit sound plays; only the enemy
        // bullet is left, since enemy bullets do not hit enemies.
        Assert.Equal((2, 55 / 255f, 1, 0), (enemy.hp, enemy.GetComponent<SpriteRenderer>().color.a, Count("sound: Enemy Hit"), Bullets().Length - 1));
        Fire(enemy.transform.position, false, 2);
        Program.Do("1");
        Assert.Empty(Enemies());
        Assert.NotNull(GameObject.Find("Death Effect(Clone)"));
        Assert.Equal((1, 0), (Count("sound: Death"), GameObject.Find("Board").GetComponent<Board>().enemyCount));
    }

    [Fact]
    public void EnemiesBounceWithinThePlayAreaOrStayStill()
    {
        Program.Do("62");
        // The clone's enemies come after any made before them, in Wave 2's order, so index 2 is
        // the one at (4, 3) with movementType 0.
        Object.Instantiate(Program.waves[1]);
        GameObject[] enemies = Enemies();
        float[] xs = new float[1500], ys = new float[1500];
        for (int i = 0; i < 1500; i++)
        {
            Program.Do("1");
            (xs[i], ys[i]) = (enemies[0].transform.position.x, enemies[1].transform.position.y);
        }
        Assert.Equal((-8.2f, 8.2f, -4.5f, 4f), ((float)Math.Round(xs.Min(), 1), (float)Math.Round(xs.Max(), 1), (float)Math.Round(ys.Min(), 1), (float)Math.Round(ys.Max(), 1)));
        Assert.Equal(new Vector2(4, 3), (Vector2)enemies[2].transform.position);
    }

    [Fact]
    public void EachAttackTypeFiresItsRedBulletsAndOtherTypesNever()
    {
        Program.waves.Take(3).ToList().ForEach(w => Object.Instantiate(w));
        Program.Do("60");
        Assert.Equal(29, Bullets().Length);
        Program.Do("2");
        Projectile[] bullets = Bullets();
        Assert.All(bullets, p => Assert.Equal((true, Color.red), (p.isEnemyProjectile, p.GetComponent<SpriteRenderer>().color)));
        // 30 bullets have unit speed, one heads straight down at 10, and one aims at the player's
        // spot (0, -3) at twice the offset, making 32.
        Assert.Equal(30, bullets.Count(p => Math.Round(p.vel.x * p.vel.x + p.vel.y * p.vel.y, 3) == 1));
        Assert.Single(bullets, p => p.vel.Equals(new Vector2(0, -10)));
        Assert.Single(bullets, p => p.vel.Equals(new Vector2(2 * -p.transform.position.x, 2 * (-3 - p.transform.position.y))));
        Assert.Equal(32, bullets.Length);
    }

    [Fact]
    public void EnemyBulletsTakeHpAndClearTheBulletsUntilThePlayerDies()
    {
        Program.Do("1");
        foreach (string icons in new[] { "wwg", "wgg" })
        {
            Fire(At("Player"), false);
            Fire(At("Player"), true);
            Program.Do("1");
            Assert.Equal((icons, 0, 55 / 255f), (Icons(), Bullets().Length, GameObject.Find("Player").GetComponent<SpriteRenderer>().color.a));
        }
        Assert.Null(GameObject.Find("Death Panel"));
        Fire(At("Player"), true);
        Program.Do("1");
        Assert.Equal((3, 1), (Count("sound: Player Hit"), Count("sound: Death")));
        Assert.Null(GameObject.Find("Player"));
        Assert.NotNull(GameObject.Find("Death Effect(Clone)"));
        Assert.NotNull(GameObject.Find("Death Panel"));
    }

    [Fact]
    public void ABulletIsGoneAfterTwentySecondsAndLeavesTheBoardsList()
    {
        Program.Do("100 w");
        GameObject bullet = Fire(new Vector2(-8, 0), false).gameObject;
        // 1200 frames are twenty seconds; the bullet is still listed then and leaves the list on
        // the next frame.
        Program.Do("1200");
        Assert.Contains(bullet, GameObject.Find("Board").GetComponent<Board>().projectiles);
        Program.Do("1");
        Assert.DoesNotContain(bullet, GameObject.Find("Board").GetComponent<Board>().projectiles);
    }
}
