/*
 * Stand-in for the Unity engine: plain objects with the members the mod, the example and the tests
 * use. There is no engine loop and no sound device; the host sets Time.unscaledTime each frame, and
 * an AudioSource prints one line per one-shot and counts as playing until the clip's length has
 * passed on that clock.
 */
using System;
using System.Collections.Generic;
using Il2CppInterop.Runtime.InteropTypes.Arrays;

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

    public static Vector3 zero => default;
    public float sqrMagnitude => x * x + y * y + z * z;

    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
}

public static class Mathf
{
    public static float Sqrt(float f) => MathF.Sqrt(f);
}

public static class Time
{
    /// <summary>Seconds since start, set by the host before each frame.</summary>
    public static float unscaledTime { get; set; }
}

public class Object
{
    public string name { get; set; } = "";

    /// <summary>Destroying a GameObject takes it out of the scene, so Find no longer sees it.</summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject go) GameObject.Live.Remove(go);
    }

    public static void DontDestroyOnLoad(Object target) { }
}

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> Live = new();
    private bool _active = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Live.Add(this);
    }

    public Transform transform { get; }
    public bool activeInHierarchy => _active;
    /// <summary>A loaded scene by default; a host sets default(Scene) for a prefab asset.</summary>
    public Scene scene { get; set; } = new Scene { handle = 1 };

    public void SetActive(bool value) => _active = value;

    public T AddComponent<T>() where T : Component, new()
    {
        return new T { gameObject = this };
    }

    public static GameObject? Find(string name) => Live.Find(go => go.name == name);
}

public struct Scene
{
    public int handle;

    public bool IsValid() => handle != 0;
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; } = null!;
    public Transform transform => gameObject.transform;
}

public sealed class Transform : Component
{
    public Vector3 position { get; set; }
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour { }

public sealed class AudioClip : Object
{
    private int _lengthSamples, _channels, _frequency;

    /// <summary>Length in seconds.</summary>
    public float length => (float)_lengthSamples / _frequency;

    public static AudioClip Create(
        string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new() { name = name, _lengthSamples = lengthSamples, _channels = channels, _frequency = frequency };

    /// <summary>False when the samples don't fit the clip at the offset; no sound is made of them.</summary>
    public bool SetData(Il2CppStructArray<float> data, int offsetSamples)
    {
        return offsetSamples >= 0 && offsetSamples + data.Managed.Length <= _lengthSamples * _channels;
    }
}

public sealed class AudioSource : Behaviour
{
    private float _playingUntil = float.NegativeInfinity;

    public bool playOnAwake { get; set; }
    public bool loop { get; set; }
    public float spatialBlend { get; set; }
    public float volume { get; set; }
    public bool isPlaying => Time.unscaledTime < _playingUntil;

    public void PlayOneShot(AudioClip clip, float volumeScale)
    {
        _playingUntil = Time.unscaledTime + clip.length;
        Console.WriteLine(
            $"[{Time.unscaledTime:0.0}] [audio] one-shot '{clip.name}' ({clip.length:0.00} s) at volume {volumeScale:0.##}");
    }

    public void Stop() => _playingUntil = float.NegativeInfinity;
}
