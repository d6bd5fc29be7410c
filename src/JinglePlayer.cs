/*
 * Builds a mono clip from synthesized samples and one AudioSource on a GameObject that survives
 * scene loads, then plays the clip as a one-shot. Initialize creates only the pieces still
 * missing, so Play calls it every time to retry after an earlier failure. Errors are caught and
 * kept in LastError instead of thrown. Shutdown stops playback, destroys the GameObject and clip
 * and clears all three references, so a later Initialize rebuilds everything.
 */
using System;
using UnityEngine;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using SewerKeyJingle.Core;

namespace SewerKeyJingle;

/// <summary>
/// Owns one persistent, non-looping AudioSource and a procedurally synthesized
/// clip that is built once and played as a one-shot.
/// </summary>
internal sealed class JinglePlayer
{
    private GameObject? _root;
    private AudioSource? _source;
    private AudioClip? _clip;

    public string? LastError { get; private set; }
    public bool Ready =>
        _root != null && _source != null && _clip != null;

    public bool Initialize()
    {
        // Once all three objects exist, repeated calls from Play cost only these null checks.
        if (Ready) return true;
        try
        {
            // The clip is built first, so if synthesis throws, no GameObject has been created yet.
            if (_clip == null)
                _clip = BuildClip();

            if (_root == null)
            {
                _root = new GameObject("SewerKeyJingle.Audio");
                // Keeps the source alive across scene loads, so a scene change doesn't leave
                // _source pointing at a destroyed object.
                UnityEngine.Object.DontDestroyOnLoad(_root);
            }

            if (_source == null)
            {
                _source = _root.AddComponent<AudioSource>();
                _source.playOnAwake = false;
                _source.loop = false;
                // A blend of 0 makes the sound 2D, so listener position doesn't change loudness.
                // Volume 1 leaves the PlayOneShot volume as the only scale.
                _source.spatialBlend = 0f;
                _source.volume = 1f;
            }

            LastError = null;
            return Ready;
        }
        catch (Exception ex)
        {
            LastError = $"{ex.GetType().Name}: {ex.Message}";
            return false;
        }
    }

    public bool Play(float volume)
    {
        if (!Initialize()) return false;
        try
        {
            // While an earlier chime is still sounding, this reports success without stacking
            // another one-shot.
            if (_source!.isPlaying) return true;
            _source.PlayOneShot(_clip!, JingleRules.SanitizeVolume(volume));
            LastError = null;
            return true;
        }
        catch (Exception ex)
        {
            LastError = $"{ex.GetType().Name}: {ex.Message}";
            return false;
        }
    }

    public void Stop()
    {
        if (_source == null) return;
        // Exceptions are swallowed because this runs on disable and teardown paths, where a
        // failure must not stop the rest.
        try { _source.Stop(); } catch { }
    }

    public void Shutdown()
    {
        Stop();
        if (_root != null)
        {
            try { UnityEngine.Object.Destroy(_root); } catch { }
        }
        // The clip is an asset, not a component of _root, so it is destroyed separately.
        if (_clip != null)
        {
            try { UnityEngine.Object.Destroy(_clip); } catch { }
        }
        _root = null;
        _source = null;
        _clip = null;
    }

    private static AudioClip BuildClip()
    {
        AudioClip? clip = null;
        try
        {
            float[] samples = JingleSynth.Build();
            // Unstreamed mono clip whose length in samples equals the synthesized array. For
            // example, 22050 samples at 44100 Hz play for half a second.
            clip = AudioClip.Create(
                "SewerKeyJingle",
                samples.Length,
                channels: 1,
                frequency: JingleSynth.SampleRate,
                stream: false);
            if (clip == null)
                throw new InvalidOperationException("AudioClip.Create returned null");

            // SetData takes an Il2Cpp array, so the managed samples are wrapped before upload.
            var il2cpp = new Il2CppStructArray<float>(samples);
            if (!clip.SetData(il2cpp, 0))
                throw new InvalidOperationException("AudioClip.SetData returned false");
            return clip;
        }
        catch
        {
            // A partly built clip is destroyed before rethrowing, and Initialize turns the
            // exception into LastError.
            if (clip != null)
            {
                try { UnityEngine.Object.Destroy(clip); } catch { }
            }
            throw;
        }
    }
}
