/*
 * Registers one MelonLoader preference category with five typed entries and returns a holder whose
 * public fields expose them. Create must run before any field is read. The ranges given in the
 * descriptions are not enforced by these entries; callers pass the values through the JingleRules
 * sanitizers.
 */
using MelonLoader;

namespace SewerKeyJingle;

/// <summary>Editable jingle settings, stored as standard MelonLoader preferences.</summary>
internal sealed class ModSettings
{
    /// <summary>
    /// These fields are assigned only in Create, so an instance built any other way holds null
    /// entries.
    /// </summary>
    public MelonPreferences_Entry<bool> Enabled = null!;
    public MelonPreferences_Entry<float> Radius = null!;
    public MelonPreferences_Entry<float> Volume = null!;
    public MelonPreferences_Entry<float> RepeatSeconds = null!;
    public MelonPreferences_Entry<bool> DebugLogging = null!;

    private MelonPreferences_Category _category = null!;

    public static ModSettings Create()
    {
        var settings = new ModSettings();
        // The first argument is the stored identifier; the second is the display name shown to the
        // user.
        settings._category = MelonPreferences.CreateCategory(
            "SewerKeyJingle", "Sewer Key Jingle");

        settings.Enabled = settings._category.CreateEntry(
            "Enabled", true, "Enable the key jingle",
            "Turns the proximity chime off without uninstalling the mod.");
        // The default applies only when no stored value exists yet.
        settings.Radius = settings._category.CreateEntry(
            "Radius", 25f, "Jingle radius (metres)",
            "The chime plays when the world Sewer Key is within this distance. " +
            "1-100; default 25.");
        settings.Volume = settings._category.CreateEntry(
            "Volume", 0.5f, "Jingle volume",
            "Playback volume from 0 (silent) to 1. Default 0.5.");
        settings.RepeatSeconds = settings._category.CreateEntry(
            "RepeatSeconds", 5f, "Repeat interval (seconds)",
            "While you stay near the key, the jingle repeats after this many " +
            "seconds. 0.5-60; default 5.");
        settings.DebugLogging = settings._category.CreateEntry(
            "DebugLogging", false, "Verbose logging",
            "Log each chime, distance and target-resolution failure.");

        return settings;
    }
}
