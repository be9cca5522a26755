// A plain stand-in for the parts of the Unity engine that src/ and example/ call, not the engine: a live scene,
// a frame loop at 1/60 s, circle triggers, coroutines and keys. There is no window, renderer or speaker, so what
// a player would see or hear besides sprites is printed as a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public class Object
{
    public string name;

    // Clones a GameObject with its children and the field values of its components into the scene.
    public static GameObject Instantiate(GameObject original)
    {
        GameObject g = original.Clone(null);
        g.name += "(Clone)";
        return g;
    }

    /// <summary>
    /// Casts to GameObject, so destroying a component throws InvalidCastException in this stub,
    /// while Unity removes just that component.
    /// </summary>
    public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    public readonly Transform transform;
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        Engine.live.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        // No Awake or OnEnable is sent in this stub, while Unity calls Awake as the component is
        // added; Start comes with the next Frame.
        T c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        if (value != activeSelf)
        {
            Console.WriteLine(name + (value ? ": shown" : ": hidden"));
        }
        activeSelf = value;
    }

    public static GameObject Find(string name) => Engine.All().FirstOrDefault(g => g.name == name);

    /// <summary>
    /// An undefined tag gives an empty array in this stub, unlike Unity, which throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.All().Where(g => g.tag == tag).ToArray();

    internal GameObject Clone(Transform parent)
    {
        GameObject g = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        g.transform.position = transform.position;
        g.transform.SetParent(parent);
        // A memberwise copy keeps every field, serialized private ones included.
        g.components.AddRange(components.Select(c => (Component)c.MemberwiseClone()));
        g.components.ForEach(c => c.gameObject = g);
        transform.children.ForEach(c => c.gameObject.Clone(g.transform));
        return g;
    }
}

public class Component : Object
{
    public GameObject gameObject;

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

    internal new object MemberwiseClone() => base.MemberwiseClone();
}

public class Transform : Component
{
    public Vector3 position;
    internal readonly List<Transform> children = new List<Transform>();

    /// <summary>
    /// Only adds to the new parent's list: a null parent does nothing and the old parent keeps the
    /// child, where Unity detaches it; children do not follow a moving parent.
    /// </summary>
    public void SetParent(Transform parent) => parent?.children.Add(this);
}

public class MonoBehaviour : Component
{
    public void StartCoroutine(IEnumerator routine) => Engine.Resume((this, routine, 0));
}

public class WaitForSeconds
{
    public readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    internal Vector2? target;

    public void MovePosition(Vector2 position) => target = position;
}

public class Collider2D : Component
{
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
}

public class SpriteRenderer : Component
{
    public Color color = Color.white;
}

public class AudioClip : Object
{
}

public class AudioSource : Component
{
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static Vector2 left => new Vector2(-1, 0);
    public static Vector2 right => new Vector2(1, 0);
    public static Vector2 up => new Vector2(0, 1);
    public static Vector2 down => new Vector2(0, -1);

    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3
{
    public float x, y, z;

    public static implicit operator Vector3(Vector2 v) => new Vector3 { x = v.x, y = v.y };

    /// <summary>
    /// Drops z, which Unity prints.
    /// </summary>
    public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public static Color red => new Color(1, 0, 0);
    public static Color white => new Color(1, 1, 1);

    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public struct Color32
{
    public byte r, g, b, a;

    public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public static class Mathf
{
    public const float Deg2Rad = (float)Math.PI / 180;
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Sin(float f) => (float)Math.Sin(f);
}

public static class Time
{
    /// <summary>
    /// Fixed at one sixtieth of a second, so time is the frame count over 60, while Unity's
    /// deltaTime varies per frame.
    /// </summary>
    public const float deltaTime = 1 / 60f;
    public static float time => Engine.frame * deltaTime;
}

public static class Input
{
    public static bool GetKey(string key) => Engine.held.Contains(key);
    public static bool GetKeyDown(string key) => GetKey(key) && !Engine.heldBefore.Contains(key);
    public static bool GetKeyUp(string key) => !GetKey(key) && Engine.heldBefore.Contains(key);
}

public static class Application
{
    public static void Quit()
    {
        Console.WriteLine("quit");
        Engine.quit = true;
    }
}

/// <summary>
/// The stand-in's own frame loop and scene, in place of the engine's player loop; not part of the engine's API.
/// </summary>
public static class Engine
{
    // Builds each scene by name, as the editor holds them.
    public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    public static bool quit;
    internal static readonly List<GameObject> live = new List<GameObject>();
    internal static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
    internal static int frame;
    internal static string sceneToLoad;
    internal static HashSet<string> held = new HashSet<string>(), heldBefore = held;
    static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    static readonly List<(MonoBehaviour owner, IEnumerator body, int frame)> routines = new List<(MonoBehaviour, IEnumerator, int)>();
    static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

    // Runs one frame with the given keys held: Start, physics and triggers, Update, coroutines, then the destroys.
    public static void Frame(params string[] keys)
    {
        heldBefore = held;
        held = new HashSet<string>(keys);
        frame++;
        Components<MonoBehaviour>().Where(started.Add).ToList().ForEach(b => Send(b, "Start"));
        Physics();
        Components<MonoBehaviour>().Where(started.Contains).ToList().ForEach(b => Send(b, "Update"));
        routines.Where(r => r.frame <= frame).ToList().ForEach(Resume);
        DestroyDoomed();
        if (sceneToLoad != null)
        {
            doomed.UnionWith(live);
            DestroyDoomed();
            touching.Clear();
            Console.WriteLine("scene loaded: " + sceneToLoad);
            scenes[sceneToLoad]();
            sceneToLoad = null;
        }
    }

    // A prefab: a GameObject kept outside the scene, for Instantiate to clone.
    public static GameObject Prefab(string name)
    {
        GameObject g = new GameObject(name);
        live.Remove(g);
        return g;
    }

    /// <summary>
    /// Only activeSelf is checked, so a child of an inactive object still runs, unlike Unity's
    /// activeInHierarchy.
    /// </summary>
    internal static List<GameObject> All() => live.Where(g => g.activeSelf).ToList();

    static List<T> Components<T>() => All().SelectMany(g => g.components).OfType<T>().ToList();

    // Messages are found by name, private ones too; an exception is printed and the loop goes on.
    static void Send(Component c, string message, params object[] args)
    {
        try
        {
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
    }

    static void Physics()
    {
        foreach (Rigidbody2D body in Components<Rigidbody2D>())
        {
            Vector3 p = body.transform.position;
            body.transform.position = body.target ?? new Vector2(p.x + body.velocity.x * Time.deltaTime, p.y + body.velocity.y * Time.deltaTime);
            body.target = null;
        }
        List<CircleCollider2D> colliders = Components<CircleCollider2D>();
        HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                CircleCollider2D a = colliders[i], b = colliders[j];
                Vector3 p = a.transform.position, q = b.transform.position;
                // Every overlap of two circles counts as a trigger, without isTrigger or Rigidbody
                // checks, and no OnTriggerStay2D or OnTriggerExit2D is sent.
                if (a.gameObject != b.gameObject && Math.Sqrt((p.x - q.x) * (p.x - q.x) + (p.y - q.y) * (p.y - q.y)) < a.radius + b.radius
                    && now.Add((a, b)) && !touching.Contains((a, b)))
                {
                    a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter2D", b));
                    b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter2D", a));
                }
            }
        }
        touching = now;
    }

    // Runs a coroutine to its next yield; a WaitForSeconds holds it for that many frames. One that throws ends.
    internal static void Resume((MonoBehaviour owner, IEnumerator body, int frame) r)
    {
        routines.Remove(r);
        try
        {
            if (r.body.MoveNext())
            {
                float wait = r.body.Current is WaitForSeconds w ? w.seconds : 0;
                routines.Add((r.owner, r.body, frame + Math.Max(1, (int)Math.Ceiling(wait / Time.deltaTime - 0.001f))));
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
        }
    }

    static IEnumerable<GameObject> Tree(GameObject g) => g.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(g);

    // Destroys take effect at the end of the frame, children too; then OnDestroy is sent and the coroutines end.
    static void DestroyDoomed()
    {
        while (doomed.Count > 0)
        {
            GameObject[] now = doomed.Where(live.Contains).ToArray();
            doomed.Clear();
            foreach (GameObject g in now)
            {
                List<GameObject> gone = Tree(g).Where(live.Contains).ToList();
                live.RemoveAll(gone.Contains);
                routines.RemoveAll(r => gone.Contains(r.owner.gameObject));
                foreach (MonoBehaviour b in gone.SelectMany(o => o.components).OfType<MonoBehaviour>())
                {
                    started.Remove(b);
                    Send(b, "OnDestroy");
                }
            }
        }
    }
}
