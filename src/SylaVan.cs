/*
 * At plugin load, Awake binds two boolean options, finds the upgrades mod's config files through
 * reflection, and rewrites up to three of their entries through Set. Files must succeed first.
 * Each Set call then scans every file for the first key that matches a section, a name suffix and
 * an optional prefix, and changes only that entry. Any exception stops the remaining writes and is
 * logged, preferring the inner exception because reflection wraps errors thrown by invoked
 * members.
 */
using BepInEx;
using BepInEx.Configuration;
using System;
using System.Reflection;
using System.Collections;
using BepInEx.Logging;

[BepInPlugin("local.y4ngzupgrades.addon", "ZENRIRIXUpgrades Addon", "1.0.0")]
[BepInDependency("com.zenririx.upgrades", BepInDependency.DependencyFlags.HardDependency)]
public sealed class SylaVan : BaseUnityPlugin
{
    /// <summary>
    /// Static so the static helpers can log; Awake assigns it before calling any of them.
    /// </summary>
    private static ManualLogSource _log;

    private void Awake()
    {
        _log = Logger;

        var removeLethalHands = Config.Bind("General", "Remove Lethal Hands", true,
            "Switches Lethal Hands off in ZENRIRIXUpgrades. Applies from the next launch after it is first changed.");
        var lguInUpgradesTab = Config.Bind("General", "All LGU Upgrades In Upgrades Tab", true,
            "Sets ZENRIRIXUpgrades to LguPreferred with the separate UPGRADES layout, "
            + "so all 38 personal Lategame Upgrades are in the UPGRADES tab. "
            + "Tool Belt becomes Expanded Hotbar. Applies from the next launch after it is first changed.");

        try
        {
            // Null means the config type or its All property could not be found, so no entry is
            // touched.
            var files = Files();
            if (files == null)
            {
                _log.LogWarning("ZENRIRIXUpgrades' config files were not found; nothing changed.");
                return;
            }

            if (removeLethalHands.Value)
                Set(files, "Enforcer", "Lethal Hands", "Enabled", false);

            if (lguInUpgradesTab.Value)
            {
                // A null prefix lets any key in the LGU section that ends with the name match.
                Set(files, "LGU", null, "LGU Upgrade Mode", "LguPreferred");
                Set(files, "LGU", null, "LGU Upgrade Layout", "SeparateCatalog");
            }
        }
        catch (Exception error)
        {
            _log.LogError("Addon failed, nothing else changed: " + (error.InnerException ?? error));
        }
    }

    /// <summary>
    /// Looks up a static All property, public or not, by assembly-qualified type name; returns null
    /// if the type or property is missing or the value is not enumerable.
    /// </summary>
    private static IEnumerable Files()
    {
        var type = Type.GetType("ZENRIRIXUpgrades.Config.ZENRIRIXConfigFiles, ZENRIRIXUpgrades");
        if (type == null) return null;
        var property = type.GetProperty("All", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        return property == null ? null : property.GetValue(null, null) as IEnumerable;
    }

    private static void Set(IEnumerable files, string section, string prefix, string name, object wanted)
    {
        // The cast to ConfigFile throws if an item is another type; Awake's catch logs that.
        foreach (ConfigFile config in files)
        {
            foreach (var definition in config.Keys)
            {
                if (!string.Equals(definition.Section, section, StringComparison.OrdinalIgnoreCase)) continue;
                if (!definition.Key.EndsWith(name, StringComparison.OrdinalIgnoreCase)) continue;
                if (prefix != null && !definition.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) continue;

                var entry = config[definition];
                // A string is parsed into the entry's enum type, so "LguPreferred" becomes that
                // enum member; Enum.Parse throws if no member has that name.
                object value = wanted is string && entry.SettingType.IsEnum ? Enum.Parse(entry.SettingType, (string)wanted) : wanted;
                // object.Equals compares the boxed values, so an entry that already holds the
                // value is only logged.
                if (object.Equals(entry.BoxedValue, value))
                {
                    _log.LogInfo("[" + definition.Section + "] " + definition.Key + " is already " + value + ".");
                    return;
                }

                _log.LogInfo("[" + definition.Section + "] " + definition.Key + ": "
                    + entry.BoxedValue + " -> " + value + " (takes effect next launch).");
                // Only the first matching entry is written, because the method returns right
                // after.
                entry.BoxedValue = value;
                return;
            }
        }

        // Reached only when no key in any file matched the section, prefix and name.
        _log.LogWarning("Setting not found: [" + section + "] " + (prefix != null ? prefix + " - " : string.Empty) + "... " + name
            + ". Is ZENRIRIXUpgrades 1.2.5 installed?");
    }
}
