// Plain stand-in for the upgrades mod: only the config files that SylaVan rewrites.
using BepInEx.Configuration;

namespace ZENRIRIXUpgrades.Config
{
    public enum LguUpgradeMode { Off, LguPreferred }

    public enum LguUpgradeLayout { SharedCatalog, SeparateCatalog }

    public static class ZENRIRIXConfigFiles
    {
        private static ConfigFile[] _all;

        public static ConfigFile[] All
        {
            get
            {
                if (_all != null) return _all;
                var enforcer = new ConfigFile("BepInEx/config/ZENRIRIXUpgrades.Enforcer.cfg", true);
                enforcer.Bind("Enforcer", "Lethal Hands - Enabled", true, "On.");
                var lgu = new ConfigFile("BepInEx/config/ZENRIRIXUpgrades.LGU.cfg", true);
                lgu.Bind("LGU", "LGU Upgrade Mode", LguUpgradeMode.Off, "Mode.");
                lgu.Bind("LGU", "LGU Upgrade Layout", LguUpgradeLayout.SharedCatalog, "Layout.");
                return _all = new[] { enforcer, lgu };
            }
            set => _all = value;
        }
    }
}
