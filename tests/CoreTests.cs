/*
 * Checks the engine-free rules and the synth directly. The sanitizers should clamp to their range
 * and fall back to the default for values that aren't finite. ShouldPlay should pass exactly at
 * the radius and at the interval. The synthesized clip should be short, stay in bounds and start
 * and end in silence.
 */
using System;
using SewerKeyJingle.Core;
using Xunit;

namespace SewerKeyJingle.Tests;

public class CoreTests
{
    [Fact]
    public void Sanitizers_ClampToTheirRanges_AndDefaultWhatIsNotFinite()
    {
        Assert.Equal(1f, JingleRules.SanitizeRadius(0f));
        Assert.Equal(100f, JingleRules.SanitizeRadius(500f));
        Assert.Equal(40f, JingleRules.SanitizeRadius(40f));
        Assert.Equal(25f, JingleRules.SanitizeRadius(float.NaN));
        Assert.Equal(0f, JingleRules.SanitizeVolume(-1f));
        Assert.Equal(1f, JingleRules.SanitizeVolume(2f));
        Assert.Equal(0.5f, JingleRules.SanitizeVolume(float.PositiveInfinity));
        Assert.Equal(0.5f, JingleRules.SanitizeRepeatSeconds(0f));
        Assert.Equal(60f, JingleRules.SanitizeRepeatSeconds(100f));
        Assert.Equal(5f, JingleRules.SanitizeRepeatSeconds(float.NegativeInfinity));
    }

    [Fact]
    public void ShouldPlay_AtTheRadiusAndIntervalEdges_AndOnTheFirstFrame()
    {
        // 625 is 25 squared, so a key exactly on the radius plays (<=) and 625.1 does not; a
        // NegativeInfinity last play makes the elapsed time infinite.
        Assert.True(JingleRules.ShouldPlay(625f, 25f, 0f, float.NegativeInfinity, 5f));
        Assert.False(JingleRules.ShouldPlay(625.1f, 25f, 0f, float.NegativeInfinity, 5f));
        // 15 - 10 = 5 meets the 5 s interval exactly (>=); 14.9 falls 0.1 s short.
        Assert.True(JingleRules.ShouldPlay(0f, 25f, 15f, 10f, 5f));
        Assert.False(JingleRules.ShouldPlay(0f, 25f, 14.9f, 10f, 5f));
    }

    [Fact]
    public void Synth_IsAShortAudibleClipWithinBounds_ThatStartsAndEndsSilent()
    {
        float[] samples = JingleSynth.Build();
        Assert.InRange(samples.Length, 4410, 44100);
        Assert.All(samples, s => Assert.InRange(s, -1f, 1f));
        // sin(0) and the attack factor are both zero at the first sample, and the last note's
        // linear fade reaches zero at the array's final sample.
        Assert.Equal(0f, samples[0]);
        Assert.Equal(0f, samples[^1]);
        // Scaling to a 0.8 peak guarantees a sample above 0.5.
        Assert.Contains(samples, s => Math.Abs(s) > 0.5f);
    }
}
