/*
 * Finds the world key pickup through the SewerManager singleton and returns its position only when
 * every check passes. On any failure, position stays at zero and error holds a short reason.
 * collected is set true only when the manager reports the key taken, which lets the caller tell
 * permanent silence from a target that isn't ready yet. Exceptions thrown by game objects are
 * caught and turned into error text.
 */
using UnityEngine;
using System;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.ItemFramework;
using Il2CppScheduleOne.Map;

namespace SewerKeyJingle;

/// <summary>
/// Resolves the still-uncollected random world Sewer Key through
/// SewerManager.RandomWorldSewerKeyPickup, checking that it is an active,
/// enabled scene object that gives the sewer key item.
/// </summary>
internal static class SewerKeyTarget
{
    // Used when the manager's sewer key item definition provides no ID.
    private const string FallbackKeyItemId = "sewerkey";

    public static bool TryGetPosition(
        out Vector3 position, out bool collected, out string? error)
    {
        // All out values are assigned first, so every early return leaves them defined.
        position = Vector3.zero;
        collected = false;
        error = null;

        try
        {
            if (!NetworkSingleton<SewerManager>.InstanceExists)
            {
                error = "SewerManager is not ready";
                return false;
            }

            SewerManager manager = NetworkSingleton<SewerManager>.Instance;
            if (manager == null) { error = "SewerManager.Instance was null"; return false; }

            collected = manager.IsRandomWorldKeyCollected;
            // A collected key returns false with error still null.
            if (collected) return false;

            NetworkedItemPickup? pickup = manager.RandomWorldSewerKeyPickup;
            if (pickup == null) { error = "RandomWorldSewerKeyPickup is null"; return false; }

            GameObject? go = pickup.gameObject;
            if (go == null) { error = "world key pickup has no GameObject"; return false; }
            if (!go.activeInHierarchy) { error = "world key pickup is inactive"; return false; }
            // IsValid is false for objects that are not in a loaded scene, such as a prefab asset.
            if (!go.scene.IsValid()) { error = "world key pickup is a prefab asset, not a scene object"; return false; }
            if (!pickup.enabled) { error = "world key pickup component is disabled"; return false; }

            ItemDefinition? keyDef = manager.SewerKeyItem;
            ItemDefinition? givenDef = pickup.ItemToGive;
            string? keyId = keyDef != null ? keyDef.ID : null;
            // An empty or missing definition ID falls back to the constant.
            if (string.IsNullOrEmpty(keyId)) keyId = FallbackKeyItemId;
            string? givenId = givenDef != null ? givenDef.ID : null;
            // The comparison ignores case, so "SewerKey" matches "sewerkey". A pickup with no item
            // ID always fails.
            if (string.IsNullOrEmpty(givenId) ||
                !string.Equals(keyId, givenId, StringComparison.OrdinalIgnoreCase))
            {
                error = $"pickup item is '{givenId ?? "<none>"}', expected '{keyId}'";
                return false;
            }

            Transform? transform = pickup.transform;
            if (transform == null) { error = "world key pickup has no transform"; return false; }

            position = transform.position;
            return true;
        }
        catch (Exception ex)
        {
            error = $"{ex.GetType().Name}: {ex.Message}";
            return false;
        }
    }
}
