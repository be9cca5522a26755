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
    readonly StringWriter output = new StringWriter();

    // Each test starts as a user does: Main Menu, then StartGame.
    public GameTests()
    {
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

    // Lets the wave's enemies start, then kills them all.
    static void Kill()
    {
        Program.Do("1");
        Enemies().ToList().ForEach(e => e.GetComponent<Enemy>().TakeDamage(99));
    }

    static void Move(string keys, float x, float y)
    {
        Program.Do(keys);
        Program.Do("1");
        Assert.Equal((x, y), ((float)Math.Round(At("Player").x, 3), (float)Math.Round(At("Player").y, 3)));
    }

    [Fact]
    public void WavesComeASecondApartThenTheWinPanelShows()
    {
        Program.Do("60");
        for (int wave = 1; wave <= 4; wave++)
        {
            Assert.Empty(Enemies());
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
        Program.Do("12 w");
        Assert.Null(GameObject.Find("Hp(Clone)"));
        Fire(At("Player"), true);
        Program.Do("1");
        Assert.Equal("wwg", Icons());
        Object.Instantiate(Program.hpPickup);
        Program.Do("1");
        Assert.Equal("www", Icons());
        Program.Do("20 a");
        Object.Instantiate(Program.hpPickup);
        Program.Do("600");
        Assert.NotNull(GameObject.Find("Hp(Clone)"));
        Program.Do("1");
        Assert.Null(GameObject.Find("Hp(Clone)"));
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
}
