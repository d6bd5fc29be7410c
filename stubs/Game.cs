/*
 * Stand-ins for the game's own types that the mod reads, in the namespaces its interop assemblies
 * use. They hold plain values: the host (the example or a test) creates them and sets their
 * instances and fields as the game would.
 */
using UnityEngine;

namespace Il2CppScheduleOne.DevUtilities
{
    public static class NetworkSingleton<T> where T : class
    {
        public static T Instance { get; set; } = null!;
        public static bool InstanceExists => Instance != null;
    }

    public static class Singleton<T> where T : class
    {
        public static T Instance { get; set; } = null!;
    }
}

namespace Il2CppScheduleOne.ItemFramework
{
    public sealed class ItemDefinition
    {
        public string? ID { get; set; }
    }

    public sealed class NetworkedItemPickup : MonoBehaviour
    {
        public ItemDefinition? ItemToGive { get; set; }
    }
}

namespace Il2CppScheduleOne.Map
{
    using Il2CppScheduleOne.ItemFramework;

    public sealed class SewerManager
    {
        public bool IsRandomWorldKeyCollected { get; set; }
        public NetworkedItemPickup? RandomWorldSewerKeyPickup { get; set; }
        public ItemDefinition? SewerKeyItem { get; set; }
    }
}

namespace Il2CppScheduleOne.Persistence
{
    public sealed class LoadManager
    {
        public bool IsInGameScene { get; set; }
    }
}

namespace Il2CppScheduleOne.PlayerScripts
{
    public sealed class Player : MonoBehaviour
    {
        public static Player? Local { get; set; }
    }
}
