using System.IO;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Map;
using UnityEngine;
using Xunit;
using static SewerKeyJingle.Tests.GameHost;

namespace SewerKeyJingle.Tests;

public class JobTests
{
    [Fact]
    public void Load_LogsVersionAndSanitizedStoredSettings_AndBuildsAudio()
    {
        Directory.CreateDirectory("UserData");
        // The stored 500 and 0.1 are out of range, so the load line should show the clamped 100 m
        // and 0.5 s; the file must exist before GameHost loads the mod.
        File.WriteAllText("UserData/MelonPreferences.cfg", "[SewerKeyJingle]\nRadius = 500\nRepeatSeconds = 0.1\n");
        try
        {
            using var game = new GameHost();
            Assert.Contains("Sewer Key Jingle v1.0.0 loaded.", game.Log);
            Assert.Contains("within 100 m; the chime repeats every 0.5 s.", game.Log);
            Assert.Contains("Jingle audio ready", game.Log);
        }
        finally
        {
            // The delete sits in finally because any later GameHost would read these stored
            // values.
            Directory.Delete("UserData", recursive: true);
        }
    }

    [Fact]
    public void Chime_PlaysWithinRadiusAtTheInterval_NeverStacked()
    {
        using var game = new GameHost(keyDistance: 10f);
        // Volume 3 is out of range, so the one-shot line should show the clamped volume 1.
        Set("Volume", 3f);
        Set("DebugLogging", true);
        string first = game.Frame(0f);
        Assert.Contains("at volume 1", first);
        Assert.Contains("[jingle] 10.0 m from the world key.", first);
        // 4.9 s after the first chime is short of the default 5 s interval; 5 s meets it.
        Assert.Equal(0, Chimes(game.Frame(4.9f)));
        Assert.Equal(1, Chimes(game.Frame(5f)));

        // The 0.62 s chime from 5 s is still sounding at 5.5 s, so that attempt adds none.
        Set("RepeatSeconds", 0.5f);
        Assert.Equal(0, Chimes(game.Frame(5.5f)));
        // By 6 s the 0.62 s clip from 5 s has ended and 1 s has passed, so it chimes.
        Assert.Equal(1, Chimes(game.Frame(6f)));

        game.Player.transform.position = new Vector3(-30f, 0f, 0f);
        // At x = -30 the key at x = 10 is 40 m away, beyond the default 25 m radius.
        Assert.Equal(0, Chimes(game.Frame(20f)));
    }

    [Fact]
    public void KeyNotReady_ResetsTheTimer_AndLogsTheReasonEveryTenSecondsWithDebugLogging()
    {
        using var game = new GameHost();
        Assert.Equal(1, Chimes(game.Frame(0f)));
        NetworkSingleton<SewerManager>.Instance = null!;
        // Without DebugLogging the reason is not printed.
        Assert.DoesNotContain("no world key target", game.Frame(0.5f));

        Set("DebugLogging", true);
        Assert.Contains("[jingle] no world key target yet: SewerManager is not ready", game.Frame(1f));
        // The timer was reset when the key went missing, so the chime plays again at once.
        NetworkSingleton<SewerManager>.Instance = game.Sewers;
        Assert.Equal(1, Chimes(game.Frame(2f)));
        NetworkSingleton<SewerManager>.Instance = null!;
        // The reason was last logged at 1 s, so 10.9 s stays quiet and 11 s, ten seconds later,
        // logs again.
        Assert.DoesNotContain("no world key target", game.Frame(10.9f));
        Assert.Contains("no world key target", game.Frame(11f));
    }

    [Fact]
    public void Target_SaysWhyTheKeyCantBeResolved()
    {
        using var game = new GameHost();
        GameObject pickup = game.Pickup.gameObject;

        NetworkSingleton<SewerManager>.Instance = null!;
        // Each step puts back the previous fault before making the next, so only one check fails
        // at a time.
        Assert.Equal("SewerManager is not ready", Why());
        NetworkSingleton<SewerManager>.Instance = game.Sewers;
        game.Sewers.RandomWorldSewerKeyPickup = null;
        Assert.Equal("RandomWorldSewerKeyPickup is null", Why());
        game.Sewers.RandomWorldSewerKeyPickup = game.Pickup;
        pickup.SetActive(false);
        Assert.Equal("world key pickup is inactive", Why());
        pickup.SetActive(true);
        // default(Scene) has handle 0, so IsValid is false, as for a prefab asset.
        pickup.scene = default;
        Assert.Equal("world key pickup is a prefab asset, not a scene object", Why());
        pickup.scene = new Scene { handle = 1 };
        game.Pickup.enabled = false;
        Assert.Equal("world key pickup component is disabled", Why());
        game.Pickup.enabled = true;
        game.Pickup.ItemToGive = new ItemDefinition { ID = "cash" };
        Assert.Equal("pickup item is 'cash', expected 'sewerkey'", Why());
    }

    [Fact]
    public void Target_FallsBackToTheSewerKeyId_MatchesAnyCase_AndReportsACollectedKey()
    {
        using var game = new GameHost(keyDistance: 10f);
        // With SewerKeyItem null the expected ID falls back to "sewerkey", which "SewerKey" should
        // still match.
        game.Sewers.SewerKeyItem = null;
        game.Pickup.ItemToGive = new ItemDefinition { ID = "SewerKey" };
        Assert.True(SewerKeyTarget.TryGetPosition(out Vector3 position, out _, out _));
        Assert.Equal(10f, position.x);

        game.Sewers.IsRandomWorldKeyCollected = true;
        // A collected key returns false with collected set and no error.
        Assert.False(SewerKeyTarget.TryGetPosition(out _, out bool collected, out string? error));
        Assert.True(collected);
        Assert.Null(error);
    }

    [Fact]
    public void KeyCollected_LogsOnce_AndStopsThePlayingChime()
    {
        using var game = new GameHost();
        Assert.Equal(1, Chimes(game.Frame(0f)));
        game.Sewers.IsRandomWorldKeyCollected = true;
        for (int frame = 1; frame <= 3; frame++)
            Assert.Equal(0, Chimes(game.Frame(frame / 10f)));
        // Three frames with the key collected should log the message only once.
        Assert.Equal(1, Count(game.Log, "World key is already collected"));

        // Another save with the key back: it chimes at once only because the sounding one stopped.
        game.Sewers.IsRandomWorldKeyCollected = false;
        // At 0.4 s neither the 5 s interval nor the 0.62 s clip from 0 s has run out, so this
        // chime also shows that the timer was reset.
        Assert.Equal(1, Chimes(game.Frame(0.4f)));
    }

    [Fact]
    public void DisabledOrOutOfGame_StopsTheChime_AndPlaysAtOnceOnReturn()
    {
        using var game = new GameHost();
        Assert.Equal(1, Chimes(game.Frame(0f)));
        Set("Enabled", false);
        Assert.Equal(0, Chimes(game.Frame(0.1f)));
        Set("Enabled", true);
        // 0.2 s is inside the 5 s interval, so this chime shows that disabling the mod reset the
        // timer; leaving the game scene should do the same at 0.4 s.
        Assert.Equal(1, Chimes(game.Frame(0.2f)));

        game.Loader.IsInGameScene = false;
        Assert.Equal(0, Chimes(game.Frame(0.3f)));
        game.Loader.IsInGameScene = true;
        Assert.Equal(1, Chimes(game.Frame(0.4f)));
    }

    [Fact]
    public void Settings_RadiusEditTakesEffectLive()
    {
        using var game = new GameHost(keyDistance: 10f);
        // The key is 10 m away: a 5 m radius keeps it silent, and 15 m brings it in on the next
        // frame.
        Set("Radius", 5f);
        Assert.Equal(0, Chimes(game.Frame(0f)));
        Set("Radius", 15f);
        Assert.Equal(1, Chimes(game.Frame(0.1f)));
    }

    [Fact]
    public void Quit_DestroysTheAudio_AndALaterChimeBuildsItAgain()
    {
        using var game = new GameHost();
        Assert.Equal(1, Chimes(game.Frame(0f)));
        game.Mod.OnApplicationQuit();
        // Destroy removes the audio object from the live list, so Find no longer sees it.
        Assert.Null(GameObject.Find("SewerKeyJingle.Audio"));

        Assert.Equal(1, Chimes(game.Frame(5f)));
        Assert.NotNull(GameObject.Find("SewerKeyJingle.Audio"));
    }

    /// <summary>
    /// Returns null when the key resolves, otherwise the reason.
    /// </summary>
    private static string? Why() =>
        SewerKeyTarget.TryGetPosition(out _, out _, out string? error) ? null : error;
}
