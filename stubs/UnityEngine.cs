// A plain stand-in for the Unity engine: the members the scripts call, and a frame loop for the host.
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Reflection.BindingFlags;
using UnityEngine.SceneManagement;
using V = System.Numerics.Vector3;

namespace UnityEngine;

public class Object
{
    internal bool gone;

    public static implicit operator bool(Object o) => o != null && !o.gone;

    // Fields that point at the original or its components point at the copy's own.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
    {
        var src = original.gameObject;
        var map = new Dictionary<Object, Object>();
        var go = (GameObject)src.MemberwiseClone();
        map[src] = go;
        go.comps = src.comps.Select(c => (Component)(map[c] = (Object)c.MemberwiseClone())).ToList();
        foreach (var c in go.comps)
        {
            foreach (var f in c.GetType().GetFields(Instance | Public | NonPublic))
            {
                if (f.GetValue(c) is Object o && map.TryGetValue(o, out var copy))
                {
                    f.SetValue(c, copy);
                }
            }
        }
        // Unlike Unity, where a copy of an inactive original stays inactive, the copy is always
        // made active here.
        go.activeSelf = true;
        go.transform.position = position;
        go.transform.rotation = rotation;
        Engine.all.Add(go);
        return (T)map[original];
    }

    public static void Destroy(Object obj, float t = 0)
    {
        // Only whole GameObjects can be destroyed here: a component passed in fails the cast,
        // while Unity's Destroy removes just that component.
        Engine.doomed.Add(((GameObject)obj, Time.time + t));
    }
}

public class GameObject : Object
{
    public string tag;
    public int layer;
    internal List<Component> comps = new();

    public GameObject()
    {
        AddComponent<Transform>();
        Engine.all.Add(this);
    }

    public bool activeSelf { get; internal set; } = true;
    public Transform transform => (Transform)comps[0];
    /// <summary>
    /// No OnEnable or OnDisable message is sent, unlike Unity.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        comps.Add(c);
        return c;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component { }

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 localScale = new Vector3(1, 1, 1);

    public Vector3 eulerAngles { get => rotation.euler; set => rotation.euler = value; }

    public Vector3 forward => rotation.Turn(V.UnitZ);
    public Vector3 right => rotation.Turn(V.UnitX);
    public Vector3 up => rotation.Turn(V.UnitY);
    public void Translate(float x, float y, float z) => position += rotation.Turn(new V(x, y, z));
}

public class Rigidbody : Component
{
    public Vector3 velocity;
}

// A sphere of radius times the object's x scale.
public class Collider : Component
{
    public float radius;
    public bool isTrigger;
}

public class Collision
{
    public GameObject gameObject;
}

public class AudioSource : Component
{
    public bool played;
    /// <summary>
    /// Only records the call; no sound plays, unlike Unity.
    /// </summary>
    public void Play() => played = true;
}

// The shader is art and isn't written.
public class Material
{
    readonly Dictionary<string, float> floats = new();
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static implicit operator V(Vector3 a) => new V(a.x, a.y, a.z);
    public static implicit operator Vector3(V a) => new Vector3(a.X, a.Y, a.Z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => (V)a + (V)b;
    public static Vector3 operator -(Vector3 a, Vector3 b) => (V)a - (V)b;
    public static Vector3 operator *(Vector3 a, float f) => (V)a * f;
    public static Vector3 operator *(float f, Vector3 a) => (V)a * f;
    public static float Distance(Vector3 a, Vector3 b) => V.Distance(a, b);

    /// <summary>
    /// maxMagnitudeDelta is ignored and the result keeps the current vector's length, unlike Unity,
    /// which also changes the length by up to that amount.
    /// </summary>
    public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
    {
        V from = current, to = target, axis = V.Cross(from, to);
        float angle = MathF.Acos(Math.Clamp(V.Dot(V.Normalize(from), V.Normalize(to)), -1, 1));
        if (angle <= maxRadiansDelta)
        {
            return V.Normalize(to) * from.Length();
        }
        if (axis.LengthSquared() < 1e-12f)
        {
            axis = V.UnitY;
        }
        return V.Transform(from, System.Numerics.Quaternion.CreateFromAxisAngle(V.Normalize(axis), maxRadiansDelta));
    }
}

// Kept as Euler angles in degrees, applied as the engine does: z, then x, then y.
public struct Quaternion
{
    internal Vector3 euler;

    internal Vector3 Turn(V v)
    {
        const float rad = MathF.PI / 180;
        return V.Transform(v, System.Numerics.Quaternion.CreateFromYawPitchRoll(euler.y * rad, euler.x * rad, euler.z * rad));
    }

    public static Quaternion LookRotation(Vector3 f)
    {
        const float deg = 180 / MathF.PI;
        return new Quaternion { euler = new Vector3(MathF.Atan2(-f.y, MathF.Sqrt(f.x * f.x + f.z * f.z)) * deg, MathF.Atan2(f.x, f.z) * deg, 0) };
    }
}

public struct Color
{
    public static Color red;
}

// There is no renderer: it draws nothing.
public static class Debug
{
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
}

public static class Mathf
{
    public static int RoundToInt(float f) => (int)MathF.Round(f);
}

public static class Random
{
    static readonly System.Random random = new();
    /// <summary>
    /// NextSingle never returns 1, while Unity's Random.value can.
    /// </summary>
    public static float value => random.NextSingle();
    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Time
{
    public static float time, deltaTime, timeScale = 1;
}

public enum KeyCode { Return }

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
}

// The host sets what is held ("Return", "Mouse0", "Jump") and the axes' values.
public static class Input
{
    public static Dictionary<string, float> held = new();
    static HashSet<string> was = new();

    public static bool GetKey(KeyCode key) => held.ContainsKey(key.ToString());
    public static bool GetMouseButton(int button) => held.ContainsKey("Mouse" + button);
    public static bool GetButtonDown(string name) => held.ContainsKey(name) && !was.Contains(name);
    public static bool GetButtonUp(string name) => !held.ContainsKey(name) && was.Contains(name);
    public static float GetAxis(string name) => held.GetValueOrDefault(name);
    internal static void EndFrame() => was = new(held.Keys);
}

// The engine's own part: the objects of the scene, and one frame of 0.02 s at a time.
public static class Engine
{
    public static readonly List<GameObject> all = new();
    internal static readonly List<(GameObject go, float at)> doomed = new();
    static readonly HashSet<Component> started = new();
    static HashSet<(Collider, Collider)> touching = new();

    public static void Frame()
    {
        foreach (var b in Live<MonoBehaviour>().Where(started.Add))
        {
            Call(b, "Start");
        }
        Time.deltaTime = 0.02f * Time.timeScale;
        Time.time += Time.deltaTime;
        if (Time.timeScale > 0)
        {
            Live<MonoBehaviour>().ForEach(b => Call(b, "FixedUpdate"));
            Step();
        }
        Live<MonoBehaviour>().ForEach(b => Call(b, "Update"));
        foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
        {
            doomed.Remove(d);
            Remove(d.go);
        }
        Input.EndFrame();
        if (SceneManager.next != null)
        {
            all.ToList().ForEach(Remove);
            doomed.Clear();
            touching.Clear();
            SceneManager.active = SceneManager.next;
            SceneManager.next = null;
            SceneManager.builders[SceneManager.active]();
        }
    }

    public static List<T> Live<T>() => all.Where(g => g.activeSelf).SelectMany(g => g.comps.OfType<T>()).ToList();

    static void Remove(GameObject go)
    {
        go.gone = true;
        go.comps.ForEach(c => c.gone = true);
        all.Remove(go);
    }

    // Messages reach the scripts' methods by name, private ones too.
    static void Call(MonoBehaviour b, string name, params object[] args)
    {
        if (b.gameObject.activeSelf)
        {
            b.GetType().GetMethod(name, Instance | Public | NonPublic)?.Invoke(b, args);
        }
    }

    static void Send(GameObject go, string name, object arg) => go.comps.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, name, arg));

    static void Step()
    {
        foreach (var rb in Live<Rigidbody>())
        {
            var t = rb.transform;
            rb.velocity.y -= 9.81f * Time.deltaTime;
            t.position += rb.velocity * Time.deltaTime;
            if (t.position.y <= 0)
            {
                t.position.y = 0;
                rb.velocity.y = 0;
            }
        }
        var cs = Live<Collider>();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < cs.Count; i++)
        {
            for (int j = i + 1; j < cs.Count; j++)
            {
                Collider a = cs[i], b = cs[j];
                if (!a.GetComponent<Rigidbody>() && !b.GetComponent<Rigidbody>()
                    || Vector3.Distance(a.transform.position, b.transform.position) >= a.radius * a.transform.localScale.x + b.radius * b.transform.localScale.x)
                {
                    continue;
                }
                // Unlike Unity's physics, touching bodies are not pushed apart, and neither a Stay
                // message for collisions nor any Exit message is sent.
                now.Add((a, b));
                bool trigger = a.isTrigger || b.isTrigger, enter = !touching.Contains((a, b));
                foreach (var (me, other) in new[] { (a, b), (b, a) })
                {
                    if (enter)
                    {
                        Send(me.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? other : new Collision { gameObject = other.gameObject });
                    }
                    if (trigger)
                    {
                        Send(me.gameObject, "OnTriggerStay", other);
                    }
                }
            }
        }
        touching = now;
    }
}
