// The engine's part, on the stand-in in stubs/: holds the two scenes as the editor would, clicks the buttons and
// holds the keys typed on standard input, and runs the frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Prefabs rebuilt each time SampleScene loads; the tests clone them with Instantiate to add
    /// bullets, pickups and waves.
    /// </summary>
    public static GameObject bullet, hpPickup;
    public static GameObject[] waves;
    /// <summary>
    /// Maps a name typed on input to the click handler of the current scene's UIManager; each scene
    /// builder clears it, so only the live scene's buttons answer.
    /// </summary>
    static readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>();

    public static void Main()
    {
        Load();
        string line;
        // Stops on Application.Quit or at end of input; quit is checked before ReadLine, so lines
        // after a Quit are never read.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Do(line);
            GameObject player = GameObject.Find("Player");
            Console.WriteLine("time " + Time.time.ToString("F2") + (player == null ? "" : ", player " + player.transform.position));
            foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
            {
                Console.WriteLine("  " + enemy.name + " " + enemy.transform.position + " hp " + enemy.GetComponent<Enemy>().hp);
            }
            Console.WriteLine("bullets " + (GameObject.Find("Board")?.GetComponent<Board>().projectiles?.Count ?? 0));
        }
    }

    // Loads "Main Menu", as the game starts.
    public static void Load()
    {
        Engine.scenes["Main Menu"] = MainMenu;
        Engine.scenes["SampleScene"] = SampleScene;
        // LoadScene only records the name; the Frame after it destroys the live objects and runs
        // MainMenu from scenes, so without that frame nothing is built.
        SceneManager.LoadScene("Main Menu");
        Engine.Frame();
    }

    // A UIManager method's name clicks its button; "frames key,key" holds those keys for that many frames.
    public static void Do(string line)
    {
        // Splitting at the first space only keeps key names with spaces whole: "1 left shift"
        // gives one frame holding the single key "left shift", while "30 w,d" holds w and d for 30
        // frames.
        string[] words = line.Trim().Split(' ', 2);
        // Button names are tried first, then a frame count; an empty line trims to "" and lands in
        // unknown input.
        if (buttons.TryGetValue(words[0], out Action click))
        {
            click();
            Engine.Frame();
        }
        else if (int.TryParse(words[0], out int frames))
        {
            // A count of zero or less runs no frame; a count with no keys runs frames with nothing
            // held, which releases any keys held before.
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame(words.Length > 1 ? words[1].Split(',') : new string[0]);
            }
        }
        else
        {
            Console.WriteLine("unknown input: " + line);
        }
    }

    static void MainMenu()
    {
        UIManager ui = new GameObject("UI Manager").AddComponent<UIManager>();
        buttons.Clear();
        buttons["StartGame"] = ui.StartGame;
        buttons["Quit"] = ui.Quit;
    }

    static void SampleScene()
    {
        // The clip's name is what PlayOneShot prints, as in "sound: Death"; the same clip is
        // shared by the enemies and the player.
        AudioClip deathSound = new AudioClip { name = "Death" };
        // Prefab keeps the object out of the live scene, so it gets no Start, Update or collisions
        // and only its clones play.
        bullet = Engine.Prefab("Bullet");
        Set(Body(bullet, 0.1f).AddComponent<Projectile>(), "enemyHitSound", new AudioClip { name = "Enemy Hit" }, "playerHitSound", new AudioClip { name = "Player Hit" });
        GameObject deathEffect = Engine.Prefab("Death Effect");
        hpPickup = Engine.Prefab("Hp");
        hpPickup.transform.position = new Vector2(0, -2);
        hpPickup.AddComponent<Hp>();
        hpPickup.AddComponent<CircleCollider2D>().radius = 0.3f;
        // Each enemy is (x, y, movementType, attackType, hp).
        GameObject Wave(string name, params (float, float, int, int, int)[] enemies)
        {
            GameObject wave = Engine.Prefab(name);
            foreach ((float x, float y, int movementType, int attackType, int hp) in enemies)
            {
                GameObject g = Engine.Prefab("Enemy");
                g.tag = "Enemy";
                g.transform.position = new Vector2(x, y);
                // Parenting makes Instantiate of the wave clone its enemies too; clones keep tag,
                // position and the fields set below.
                g.transform.SetParent(wave.transform);
                Enemy enemy = Body(g, 0.5f).AddComponent<Enemy>();
                (enemy.movementType, enemy.attackType, enemy.hp) = (movementType, attackType, hp);
                Set(enemy, "projectile", bullet, "deathEffect", deathEffect, "deathSound", deathSound);
            }
            return wave;
        }
        // Wave 2 holds two enemies: one at (-4, 3) with movementType 2, attackType 3 and hp 3, one
        // at (4, 3) with 0, 0 and 2.
        waves = new[] { Wave("Wave 1", (0, 3, 1, 1, 3)), Wave("Wave 2", (-4, 3, 2, 3, 3), (4, 3, 0, 0, 2)), Wave("Wave 3", (0, 2, 0, 2, 5)), Wave("Wave 4", (0, 3, 1, 3, 5)) };

        new GameObject("Audio Source").AddComponent<AudioSource>();
        // Inactive panels are skipped by Find and get no messages until SetActive(true).
        GameObject winPanel = new GameObject("Win Panel"), deathPanel = new GameObject("Death Panel");
        winPanel.SetActive(false);
        deathPanel.SetActive(false);
        // The MainMenu button of both panels.
        buttons.Clear();
        buttons["MainMenu"] = new GameObject("UI Manager").AddComponent<UIManager>().MainMenu;
        Set(new GameObject("Board").AddComponent<Board>(), "wavePrefabs", waves, "winPanel", winPanel, "deathPanel", deathPanel, "hpPrefab", hpPickup,
            "waveText", new GameObject("Wave Text").AddComponent<TextMeshProUGUI>());
        GameObject p = new GameObject("Player") { tag = "Player" };
        p.transform.position = new Vector2(0, -3);
        Player player = Body(p, 0.3f).AddComponent<Player>();
        (player.movementSpeed, player.shotSpeed, player.attackRate, player.shiftSlowdown, player.damage, player.maxhp) = (5, 10, 0.25f, 2, 1, 3);
        Image[] hpSymbols = { new GameObject("Hp 1").AddComponent<Image>(), new GameObject("Hp 2").AddComponent<Image>(), new GameObject("Hp 3").AddComponent<Image>() };
        Set(player, "projectile", bullet, "deathEffect", deathEffect, "hpSymbols", hpSymbols, "deathSound", deathSound, "shootSound", new AudioClip { name = "Shoot" });
    }

    // A sprite that moves: a body, a circle collider of that radius and a renderer.
    static GameObject Body(GameObject g, float radius)
    {
        g.AddComponent<Rigidbody2D>();
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<CircleCollider2D>().radius = radius;
        return g;
    }

    // Sets a component's serialized private fields, as the inspector does.
    static void Set(Component c, params object[] fields)
    {
        // Fields come in name, value pairs; an odd count throws IndexOutOfRangeException on the
        // last name.
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Only non-public instance fields are searched, and private fields of a base class are
            // not found; a misspelt name gives null from GetField, and SetValue then throws
            // NullReferenceException.
            c.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, fields[i + 1]);
        }
    }
}
