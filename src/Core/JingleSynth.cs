/*
 * Synthesizes the jingle: a rising run of four high notes (an E major arpeggio from E6 to E7), each
 * a sine that starts a little after the one before, with a 5 ms attack and an exponential decay
 * that a linear fade brings to zero at the note's end. The notes overlap and are summed, then the
 * whole is scaled so its peak is 0.8. The result is about 0.6 s of mono samples at 44100 Hz that
 * start and end in silence.
 */
using System;

namespace SewerKeyJingle.Core;

/// <summary>Builds the "procedural high twinkle" played by JinglePlayer.</summary>
internal static class JingleSynth
{
    public const int SampleRate = 44100;
    private const float NoteSpacing = 0.09f;
    private const float NoteLength = 0.35f;
    private const float Attack = 0.005f;
    private const float Decay = 9f;
    private const float Peak = 0.8f;
    private static readonly float[] Notes = { 1318.51f, 1661.22f, 1975.53f, 2637.02f };

    public static float[] Build()
    {
        int noteSamples = (int)(NoteLength * SampleRate);
        int spacing = (int)(NoteSpacing * SampleRate);
        var samples = new float[spacing * (Notes.Length - 1) + noteSamples];

        for (int n = 0; n < Notes.Length; n++)
        {
            int start = n * spacing;
            for (int i = 0; i < noteSamples; i++)
            {
                float t = (float)i / SampleRate;
                float envelope = Math.Min(1f, t / Attack) * MathF.Exp(-Decay * t) *
                    (noteSamples - 1 - i) / (noteSamples - 1);
                samples[start + i] += envelope * MathF.Sin(2f * MathF.PI * Notes[n] * t);
            }
        }

        float max = 0f;
        foreach (float sample in samples) max = Math.Max(max, Math.Abs(sample));
        for (int i = 0; i < samples.Length; i++) samples[i] *= Peak / max;
        return samples;
    }
}
