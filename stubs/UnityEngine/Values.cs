// Stands in for the game engine's values, assets and services, in memory; nothing is drawn, played or
// written to disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a)
    {
        (this.r, this.g, this.b, this.a) = (r, g, b, a);
    }
}

public struct Color32
{
    public byte r, g, b, a;

    public Color32(byte r, byte g, byte b, byte a)
    {
        (this.r, this.g, this.b, this.a) = (r, g, b, a);
    }

    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public struct Bounds
{
    public Vector3 size;
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
}

public static class Random
{
    static readonly System.Random random = new System.Random();

    public static int Range(int min, int max) => random.Next(min, max);
}

// One screen unit is one world unit.
public class Camera
{
    public static Camera main { get; } = new Camera();

    public Vector3 ScreenToWorldPoint(Vector3 position) => position;
}

public class HideInInspector : Attribute
{
}

public static class Application
{
    /// <summary>
    /// Three parts of the entry assembly's version; Unity returns the version string set for the
    /// player.
    /// </summary>
    public static string version => Assembly.GetEntryAssembly().GetName().Version.ToString(3);
}

public static class PlayerPrefs
{
    static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

    public static bool HasKey(string key) => ints.ContainsKey(key);
    public static int GetInt(string key, int defaultValue = 0) => ints.GetValueOrDefault(key, defaultValue);
    public static void SetInt(string key, int value) => ints[key] = value;
}

public static class Resources
{
    // The PNG files under Resources/path beside the program, in name order, named after their files.
    public static T[] LoadAll<T>(string path) where T : Object, new()
    {
        return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", path), "*.png")
            .OrderBy(file => file, StringComparer.Ordinal)
            .Select(file => new T { name = Path.GetFileNameWithoutExtension(file) })
            .ToArray();
    }
}

public class Sprite : Object
{
    /// <summary>
    /// Every sprite is a one-unit square here; in Unity, bounds come from the sprite's size and
    /// pixels per unit.
    /// </summary>
    public Bounds bounds = new Bounds { size = new Vector3(1, 1, 0) };
}

public class Material : Object
{
}

public class AudioClip : Object
{
}

public class Renderer : Component
{
    public Material material;
    public int sortingOrder;
}

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color;
}

public class ParticleSystem : Component
{
    public void Emit(int count)
    {
    }
}

public class AudioSource : Component
{
    public bool mute;

    public void PlayOneShot(AudioClip clip)
    {
    }
}
