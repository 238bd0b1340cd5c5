// Stand-in for UnityEngine's values and services: vectors, colour, maths, random, time (frames of 1/60 s),
// input (set by the host: PressKey, SetTouch), PlayerPrefs (kept only for the run) and Application.
using System.Collections.Generic;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
    public static float Distance(Vector3 a, Vector3 b) { Vector3 d = a - b; return (float)System.Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * System.Math.Clamp(t, 0, 1);
}

public struct Quaternion
{
    public static Quaternion identity;
}

public struct Color
{
    public float r, g, b, a;
}

public static class Mathf
{
    public static float Abs(float f) => System.Math.Abs(f);
    public static float Sin(float f) => (float)System.Math.Sin(f);
    public static float Sign(float f) => f >= 0 ? 1 : -1;
}

public static class Random
{
    static readonly System.Random random = new System.Random();
    public static float value => (float)random.NextDouble();
    public static float Range(float min, float max) => min + value * (max - min);
}

public static class Time
{
    /// <summary>
    /// Every frame lasts exactly 1/60 s here, where Unity measures each frame.
    /// </summary>
    public const float deltaTime = 1 / 60f;
}

public enum KeyCode { Escape, Space, Return }

public struct Touch
{
    public Vector2 position;
}

public static class Input
{
    static Touch? touch;
    internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
    public static Vector3 mousePosition;
    public static int touchCount => touch == null ? 0 : 1;
    /// <summary>
    /// The index is ignored in this stub, where Unity checks it against touchCount.
    /// </summary>
    public static Touch GetTouch(int index) => touch.Value;
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool anyKeyDown => down.Count > 0;

    // host: down for the next frame
    public static void PressKey(KeyCode key) => down.Add(key);

    // host: a finger down at position, or lifted (null); the mouse follows it, as Unity simulates it
    public static void SetTouch(Vector2? position)
    {
        touch = position == null ? null : new Touch { position = position.Value };
        mousePosition = position == null ? mousePosition : new Vector3(position.Value.x, position.Value.y, 0);
    }
}

public static class PlayerPrefs
{
    static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
    public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
    public static void SetInt(string key, int value) => ints[key] = value;
    public static void DeleteAll() => ints.Clear();
}

public static class Application
{
    public static bool hasQuit; // host: the game asked to end
    /// <summary>
    /// Only the flag is set here, and frames go on until the host stops, where Unity ends the
    /// player.
    /// </summary>
    public static void Quit() => hasQuit = true;
}

public class SerializeField : System.Attribute
{
}
