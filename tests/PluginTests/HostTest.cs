using System;
using System.IO;
using StandIn;
using Xunit;

// Every test shares one booted stand-in game, as the plug-ins keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PluginTests
{
    /// <summary>Boots the stand-in game once, loads both plug-ins as BepInEx does and lets Jotunn announce the vanilla prefabs.</summary>
    public abstract class HostTest
    {
        protected static readonly string ConfigPath = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid().ToString("N"));
        protected static readonly AnimalFeedingTrough.AnimalFeedingTroughPlugin TroughPlugin;

        static HostTest()
        {
            GameHost.Boot(ConfigPath);
            TroughPlugin = GameHost.LoadPlugin<AnimalFeedingTrough.AnimalFeedingTroughPlugin>();
            GameHost.LoadPlugin<Valheim_Build_Camera.Atzes_Build_Camera>();
            GameHost.AnnounceVanillaPrefabs();
            GameHost.Frames(2);
        }
    }
}
