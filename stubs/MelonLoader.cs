/*
 * Stand-in for MelonLoader, the mod loader that hosts this mod in the game. It holds only what the
 * mod, the example and the tests use: the MelonInfo attribute, the MelonMod base with its logger,
 * and preferences whose stored values are read from UserData/MelonPreferences.cfg (TOML) under the
 * working directory. Load does the loader's part for the host (the example or a test).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Tomlet;
using Tomlet.Models;
using UnityEngine;

namespace MelonLoader;

/// <summary>Names the mod type, its name, version and author for the loader.</summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class MelonInfoAttribute : Attribute
{
    public MelonInfoAttribute(Type type, string name, string version, string author)
    {
        SystemType = type;
        Name = name;
        Version = version;
        Author = author;
    }

    public Type SystemType { get; }
    public string Name { get; }
    public string Version { get; }
    public string Author { get; }
}

/// <summary>Base of a mod; the loader sets Info and LoggerInstance, then calls the callbacks.</summary>
public abstract class MelonMod
{
    public MelonInfoAttribute Info { get; private set; } = null!;
    public MelonLogger.Instance LoggerInstance { get; private set; } = null!;

    /// <summary>
    /// Creates the mod type that the assembly's MelonInfo attribute names, gives it its Info and
    /// logger, and calls OnInitializeMelon.
    /// </summary>
    public static MelonMod Load(Assembly assembly)
    {
        var info = assembly.GetCustomAttribute<MelonInfoAttribute>()!;
        var mod = (MelonMod)Activator.CreateInstance(info.SystemType)!;
        mod.Info = info;
        mod.LoggerInstance = new MelonLogger.Instance(info.Name);
        mod.OnInitializeMelon();
        return mod;
    }

    public virtual void OnInitializeMelon() { }
    public virtual void OnUpdate() { }
    public virtual void OnApplicationQuit() { }
}

public static class MelonLogger
{
    /// <summary>Writes one console line per message, stamped with the game clock and the mod's name.</summary>
    public sealed class Instance
    {
        private readonly string _name;

        internal Instance(string name) => _name = name;

        public void Msg(string text) => Console.WriteLine($"[{Time.unscaledTime:0.0}] [{_name}] {text}");
        public void Warning(string text) => Msg($"[Warning] {text}");
    }
}

public static class MelonPreferences
{
    private static readonly Dictionary<string, MelonPreferences_Category> Categories = new();

    public static MelonPreferences_Category CreateCategory(string identifier, string displayName)
    {
        string path = Path.Combine("UserData", "MelonPreferences.cfg");
        TomlTable? stored = null;
        if (File.Exists(path) && TomlParser.ParseFile(path).TryGetValue(identifier, out TomlValue? table))
            stored = table as TomlTable;
        return Categories[identifier] = new MelonPreferences_Category(stored);
    }

    /// <summary>Finds an entry that a mod created, as a settings menu would.</summary>
    public static MelonPreferences_Entry<T> GetEntry<T>(string category, string identifier) =>
        (MelonPreferences_Entry<T>)Categories[category].Entries[identifier];
}

public sealed class MelonPreferences_Category
{
    private readonly TomlTable? _stored;
    internal readonly Dictionary<string, object> Entries = new();

    internal MelonPreferences_Category(TomlTable? stored) => _stored = stored;

    /// <summary>A value stored under the identifier wins over the default.</summary>
    public MelonPreferences_Entry<T> CreateEntry<T>(
        string identifier, T defaultValue, string displayName, string description)
    {
        T value = _stored != null && _stored.TryGetValue(identifier, out TomlValue? stored)
            ? TomletMain.To<T>(stored)
            : defaultValue;
        var entry = new MelonPreferences_Entry<T> { Value = value };
        Entries[identifier] = entry;
        return entry;
    }
}

public sealed class MelonPreferences_Entry<T>
{
    public T Value { get; set; } = default!;
}
