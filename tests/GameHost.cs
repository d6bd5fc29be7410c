/*
 * Plays the loader's and the game's part for one test: a game scene with the local player at the
 * origin and the world key pickup a given distance along x, and the mod loaded from its MelonInfo
 * attribute. Console output, where the logger and the audio write, is captured. The stand-ins hold
 * static state, so tests run one at a time.
 */
using System;
using System.IO;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.PlayerScripts;
using MelonLoader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SewerKeyJingle.Tests;

internal sealed class GameHost : IDisposable
{
    private readonly StringWriter _log = new();
    private readonly TextWriter _console = Console.Out;

    public readonly LoadManager Loader = new() { IsInGameScene = true };
    public readonly Player Player;
    public readonly NetworkedItemPickup Pickup;
    public readonly SewerManager Sewers;
    public readonly SewerKeyJingleMod Mod;

    public GameHost(float keyDistance = 10f)
    {
        Console.SetOut(_log);
        Time.unscaledTime = 0f;
        Singleton<LoadManager>.Instance = Loader;
        Player = new GameObject("Player").AddComponent<Player>();
        Player.Local = Player;
        var key = new ItemDefinition { ID = "sewerkey" };
        Pickup = new GameObject("SewerKeyPickup").AddComponent<NetworkedItemPickup>();
        Pickup.ItemToGive = key;
        Pickup.transform.position = new Vector3(keyDistance, 0, 0);
        Sewers = new SewerManager { RandomWorldSewerKeyPickup = Pickup, SewerKeyItem = key };
        NetworkSingleton<SewerManager>.Instance = Sewers;

        Mod = (SewerKeyJingleMod)MelonMod.Load(typeof(SewerKeyJingleMod).Assembly);
    }

    public string Log => _log.ToString();

    /// <summary>Runs one frame at the given time and returns what it printed.</summary>
    public string Frame(float time)
    {
        int start = _log.GetStringBuilder().Length;
        Time.unscaledTime = time;
        Mod.OnUpdate();
        return Log[start..];
    }

    /// <summary>Edits a setting as a preferences menu would, while the game runs.</summary>
    public static void Set<T>(string entry, T value) =>
        MelonPreferences.GetEntry<T>("SewerKeyJingle", entry).Value = value;

    public static int Count(string text, string part) => text.Split(part).Length - 1;
    public static int Chimes(string text) => Count(text, "one-shot 'SewerKeyJingle'");

    public void Dispose()
    {
        Mod.OnApplicationQuit();
        Console.SetOut(_console);
    }
}
