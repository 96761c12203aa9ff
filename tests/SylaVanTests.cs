/*
 * Runs SylaVan's non-public Awake by reflection, each test in a fresh temporary folder so the
 * relative BepInEx/config paths start empty, and captures console output, where the stub logger
 * writes, for assertions. The tests expect both addon options to be saved as on, and when on to
 * push three values into the upgrades mod's config files, while options saved off leave those
 * files at their defaults. Dispose clears the cached ZENRIRIXConfigFiles so the next test builds
 * fresh ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using Xunit;
using ZENRIRIXUpgrades.Config;

public sealed class SylaVanTests : IDisposable
{
    private readonly string _home = Directory.GetCurrentDirectory();
    private readonly StringWriter _log = new StringWriter();

    public SylaVanTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Console.SetOut(_log);
    }

    public void Dispose()
    {
        ZENRIRIXConfigFiles.All = null;
        var folder = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(_home);
        Directory.Delete(folder, true);
    }

    private static void Awake() =>
        typeof(SylaVan).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new SylaVan(), null);

    private static object[] Values() => ZENRIRIXConfigFiles.All.SelectMany(f => f.Keys.Select(k => f[k].BoxedValue)).ToArray();

    [Fact]
    public void AwakeSavesBothOptionsOn()
    {
        Awake();
        var saved = File.ReadAllText("BepInEx/config/local.y4ngzupgrades.addon.cfg");
        Assert.Contains("Remove Lethal Hands = true", saved);
        Assert.Contains("All LGU Upgrades In Upgrades Tab = true", saved);
    }

    [Fact]
    public void BothOptionsRewriteTheModThenOnlyLog()
    {
        var wanted = new object[] { false, LguUpgradeMode.LguPreferred, LguUpgradeLayout.SeparateCatalog };
        Awake();
        Assert.Equal(wanted, Values());
        Assert.Contains("True -> False", _log.ToString());

        // Clearing the cache makes the second Awake reload the files that the first one saved.
        ZENRIRIXConfigFiles.All = null;
        _log.GetStringBuilder().Clear();
        Awake();
        Assert.Equal(wanted, Values());
        // Split returns one more piece than there are matches, so 3 means one "is already" message
        // for each target setting.
        Assert.Equal(3, _log.ToString().Split("is already").Length - 1);
    }

    [Fact]
    public void OptionsSavedOffLeaveTheModAlone()
    {
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText("BepInEx/config/local.y4ngzupgrades.addon.cfg",
            "[General]\nRemove Lethal Hands = false\nAll LGU Upgrades In Upgrades Tab = false\n");
        Awake();
        Assert.Equal(new object[] { true, LguUpgradeMode.Off, LguUpgradeLayout.SharedCatalog }, Values());
    }

    [Fact]
    public void MissingKeyWarnsAndAFailedWriteStopsTheRest()
    {
        var file = new ConfigFile("odd.cfg", false);
        // The mode entry has another enum type and no Enforcer file exists, so the asserted values
        // show that the layout is left unchanged after the failure.
        file.Bind("LGU", "LGU Upgrade Mode", DayOfWeek.Monday, "");
        file.Bind("LGU", "LGU Upgrade Layout", LguUpgradeLayout.SharedCatalog, "");
        ZENRIRIXConfigFiles.All = new[] { file };
        Awake();
        Assert.Contains("Setting not found: [Enforcer]", _log.ToString());
        Assert.Contains("Addon failed", _log.ToString());
        Assert.Equal(new object[] { DayOfWeek.Monday, LguUpgradeLayout.SharedCatalog }, Values());
    }
}
