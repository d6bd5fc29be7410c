/*
 * The rules behind each chime. The sanitizers bring the three numeric settings into the ranges that
 * ModSettings describes: a value out of range becomes the nearest bound, and a value that is not
 * finite becomes the default. ShouldPlay decides from the squared distance and the time of the last
 * attempt whether this frame plays.
 */
using System;

namespace SewerKeyJingle.Core;

/// <summary>Setting ranges and the play decision, free of any game or engine type.</summary>
internal static class JingleRules
{
    /// <summary>Metres, 1-100; default 25.</summary>
    public static float SanitizeRadius(float value) => Sanitize(value, 1f, 100f, 25f);

    /// <summary>0 (silent) to 1; default 0.5.</summary>
    public static float SanitizeVolume(float value) => Sanitize(value, 0f, 1f, 0.5f);

    /// <summary>Seconds, 0.5-60; default 5.</summary>
    public static float SanitizeRepeatSeconds(float value) => Sanitize(value, 0.5f, 60f, 5f);

    /// <summary>
    /// True when the player is within the radius and at least repeatSeconds have passed since
    /// lastPlayedAt. A lastPlayedAt of NegativeInfinity ("never played") always lets the chime play.
    /// </summary>
    public static bool ShouldPlay(
        float distanceSqr, float radius, float now, float lastPlayedAt, float repeatSeconds)
    {
        return distanceSqr <= radius * radius && now - lastPlayedAt >= repeatSeconds;
    }

    private static float Sanitize(float value, float min, float max, float fallback)
    {
        return float.IsFinite(value) ? Math.Clamp(value, min, max) : fallback;
    }
}
