/*
 * Drives the chime once per frame. OnUpdate first checks that the mod is enabled and a game scene
 * is loaded. It then finds the local player and the key position, and hands the distance and
 * timing to JingleRules.ShouldPlay, storing the time of each attempt. Disabling the mod or leaving
 * the game stops audio the mod started and resets the timing and log flags. HandleNoTarget
 * separates a collected key, which silences the chime and logs once, from a key that can't be
 * resolved yet, which gets a throttled debug line.
 */
using MelonLoader;
using UnityEngine;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.PlayerScripts;
using SewerKeyJingle.Core;

[assembly: MelonInfo(
    typeof(SewerKeyJingle.SewerKeyJingleMod), "Sewer Key Jingle", "1.0.0",
    "Sewer Key Jingle developers")]

namespace SewerKeyJingle;

/// <summary>
/// Plays a "key found" jingle whenever the player walks within
/// <see cref="ModSettings.Radius"/> of the still-uncollected world Sewer Key.
/// Reads the public random-world key only; never spawns or grants anything.
/// </summary>
public sealed class SewerKeyJingleMod : MelonMod
{
    private ModSettings? _settings;
    private JinglePlayer? _player;

    /// <summary>
    /// NegativeInfinity marks "never played". It is restored whenever the target is lost or the mod
    /// goes idle.
    /// </summary>
    private float _lastPlayedAt = float.NegativeInfinity;
    /// <summary>
    /// Earliest unscaled time for the next "no target" debug line. Starting at 0 lets the first one
    /// print.
    /// </summary>
    private float _nextMissingLog;
    private bool _targetFound;
    private bool _loggedCollected;
    /// <summary>
    /// Never reset, so a playback failure is warned about at most once per session.
    /// </summary>
    private bool _audioWarned;
    /// <summary>
    /// Set only after a successful Play, so StopPlayback stops only audio this mod started.
    /// </summary>
    private bool _audioStarted;

    public override void OnInitializeMelon()
    {
        _settings = ModSettings.Create();
        _player = new JinglePlayer();

        // These sanitized values feed only the load message. OnUpdate re-reads the settings every
        // frame, so edits take effect live.
        float radius = JingleRules.SanitizeRadius(_settings.Radius.Value);
        float repeat = JingleRules.SanitizeRepeatSeconds(
            _settings.RepeatSeconds.Value);

        LoggerInstance.Msg($"Sewer Key Jingle v{Info.Version} loaded.");
        LoggerInstance.Msg(
            $"Tracking the world Sewer Key within {radius:0.#} m; the chime " +
            $"repeats every {repeat:0.#} s.");
        LoggerInstance.Msg(
            "No NPC key detection and no key creation: this only points at " +
            "the random world spawn.");

        // Build the audio now; playback retries initialization on first use.
        if (_player.Initialize())
            LoggerInstance.Msg("Jingle audio ready (procedural high twinkle).");
        else
            LoggerInstance.Warning(
                "Jingle audio is not ready yet; it will retry on first use: " +
                _player.LastError);
    }

    public override void OnUpdate()
    {
        if (_settings == null || _player == null) return;

        // Checked every frame, so turning the mod off or leaving the game scene stops audio at
        // once.
        if (!_settings.Enabled.Value || !InGame())
        {
            StopPlayback();
            ResetRuntime();
            return;
        }

        Player? local;
        // Reading Player.Local can throw while the game is loading; that frame is skipped.
        try { local = Player.Local; }
        catch { return; }
        if (local == null) return;

        if (!SewerKeyTarget.TryGetPosition(
                out Vector3 keyPosition, out bool collected, out string? targetError))
        {
            HandleNoTarget(collected, targetError);
            return;
        }

        // The key resolved, so a later collection will be logged again.
        _loggedCollected = false;
        if (!_targetFound)
        {
            _targetFound = true;
            LoggerInstance.Msg(
                $"World key jingle target at {Format(keyPosition)}.");
        }

        // Squared distance avoids a square root each frame. For example, 20 m away gives 400.
        float distanceSqr = (local.transform.position - keyPosition).sqrMagnitude;
        float radius = JingleRules.SanitizeRadius(_settings.Radius.Value);
        float repeat =
            JingleRules.SanitizeRepeatSeconds(_settings.RepeatSeconds.Value);
        // Unscaled time keeps the repeat interval in real seconds even when the game pauses or
        // slows time.
        float now = Time.unscaledTime;

        if (!JingleRules.ShouldPlay(distanceSqr, radius, now, _lastPlayedAt, repeat))
            return;

        // The time is recorded before Play, so a failed attempt also waits out the repeat interval
        // before retrying.
        _lastPlayedAt = now;
        if (_player.Play(_settings.Volume.Value))
        {
            _audioStarted = true;
            if (_settings.DebugLogging.Value)
                LoggerInstance.Msg(
                    $"[jingle] {Mathf.Sqrt(distanceSqr):0.0} m from the world key.");
        }
        else if (!_audioWarned)
        {
            _audioWarned = true;
            LoggerInstance.Warning($"Jingle playback failed: {_player.LastError}");
        }
    }

    public override void OnApplicationQuit()
    {
        _player?.Shutdown();
    }

    private void HandleNoTarget(bool collected, string? error)
    {
        _targetFound = false;
        // Losing the target also clears the timer, along with the "target found" log flag.
        _lastPlayedAt = float.NegativeInfinity;

        if (collected)
        {
            if (!_loggedCollected)
            {
                _loggedCollected = true;
                LoggerInstance.Msg(
                    "World key is already collected; the jingle is silent for this save.");
            }
            StopPlayback();
            return;
        }

        _loggedCollected = false;
        float now = Time.unscaledTime;
        // The 10-second throttle applies only while debug logging is on.
        if (_settings!.DebugLogging.Value && now >= _nextMissingLog)
        {
            _nextMissingLog = now + 10f;
            LoggerInstance.Msg(
                $"[jingle] no world key target yet" +
                (string.IsNullOrEmpty(error) ? "." : $": {error}"));
        }
    }

    private void StopPlayback()
    {
        // Without a successful play since the last stop, there is nothing to stop, and Stop is not
        // called.
        if (!_audioStarted) return;
        _audioStarted = false;
        _player!.Stop();
    }

    private void ResetRuntime()
    {
        _lastPlayedAt = float.NegativeInfinity;
        _targetFound = false;
        _loggedCollected = false;
    }

    private static bool InGame()
    {
        try
        {
            // The singleton lookup can throw before game systems exist; that case counts as not in
            // game.
            LoadManager? loader = Singleton<LoadManager>.Instance;
            return loader != null && loader.IsInGameScene;
        }
        catch
        {
            return false;
        }
    }

    private static string Format(Vector3 position)
    {
        return $"({position.x:0.#}, {position.y:0.#}, {position.z:0.#})";
    }
}
