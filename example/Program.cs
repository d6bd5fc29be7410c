/*
 * Runs the mod here in place of the game and its loader. It loads the mod from its assembly through
 * the MelonLoader stand-in, which finds the MelonInfo attribute, creates the mod and calls
 * OnInitializeMelon. As the game does, it steps a fixed clock at 10 frames a second, calling OnUpdate
 * each frame: a main menu, then a game scene where the world key shows up 40 m from the player, who
 * walks up to it, stays near it, walks out of range, comes back and picks it up; then the menu again
 * and quit. Settings come from UserData/MelonPreferences.cfg in the working directory, where present.
 */
using System;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Map;
using Il2CppScheduleOne.Persistence;
using Il2CppScheduleOne.PlayerScripts;
using MelonLoader;
using SewerKeyJingle;
using UnityEngine;

// The player's x position (m) at a time (s), walked in straight lines between these points.
(float Time, float X)[] path = { (0, 0), (5, 0), (15, 30), (27, 30), (32, 0), (35, 0), (40, 35) };

MelonMod mod = MelonMod.Load(typeof(SewerKeyJingleMod).Assembly);

var loadManager = new LoadManager();
Singleton<LoadManager>.Instance = loadManager;
Player player = new GameObject("Player").AddComponent<Player>();
var sewerKey = new ItemDefinition { ID = "sewerkey" };
NetworkedItemPickup pickup = new GameObject("SewerKeyPickup").AddComponent<NetworkedItemPickup>();
pickup.ItemToGive = sewerKey;
pickup.transform.position = new Vector3(40, 0, 0);
var sewers = new SewerManager { RandomWorldSewerKeyPickup = pickup, SewerKeyItem = sewerKey };

for (int frame = 0; frame <= 500; frame++)
{
    float now = frame / 10f;
    Time.unscaledTime = now;
    if (frame == 0) Say("main menu");
    if (frame == 30) Say("game scene loaded");
    if (frame == 50) Say("the world key spawns 40 m from the player");
    if (frame == 440) Say("the player picks up the key");
    if (frame == 470) Say("back to the main menu");

    loadManager.IsInGameScene = frame >= 30 && frame < 470;
    Player.Local = loadManager.IsInGameScene ? player : null;
    if (frame == 50) NetworkSingleton<SewerManager>.Instance = sewers;
    sewers.IsRandomWorldKeyCollected = frame >= 440;
    player.transform.position = new Vector3(X(now), 0, 0);
    mod.OnUpdate();
}

Say("quit");
mod.OnApplicationQuit();

float X(float now)
{
    for (int i = 1; i < path.Length; i++)
    {
        if (now <= path[i].Time)
        {
            var (t0, x0) = path[i - 1];
            return x0 + (path[i].X - x0) * (now - t0) / (path[i].Time - t0);
        }
    }
    return path[^1].X;
}

void Say(string text) => Console.WriteLine($"[{Time.unscaledTime:0.0}] [game] {text}");
