using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

// Every test shares one booted stand-in game, as the plug-ins keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PluginTests
{
    /// <summary>Boots the stand-in game once, loads both plug-ins as BepInEx does and lets Jotunn announce the vanilla prefabs.</summary>
    public abstract class HostTest : IDisposable
    {
        private readonly List<GameObject> m_spawned = new List<GameObject>();
        protected static readonly string ConfigPath = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid().ToString("N"));
        protected static readonly AnimalFeedingTrough.AnimalFeedingTroughPlugin TroughPlugin;

        protected static readonly string CameraConfig = Path.Combine(ConfigPath, "Briritor's Build Camera.cfg");

        static HostTest()
        {
            // A user's file: one value set, one outside its range.
            Directory.CreateDirectory(ConfigPath);
            File.WriteAllText(CameraConfig, "[Camera]\nCamera_Speed_Multiplier = 2\n\n[BuildLight]\nDistance_Build_Light = 999\n");
            GameHost.Boot(ConfigPath);
            TroughPlugin = GameHost.LoadPlugin<AnimalFeedingTrough.AnimalFeedingTroughPlugin>();
            GameHost.LoadPlugin<Valheim_Build_Camera.Atzes_Build_Camera>();
            GameHost.AnnounceVanillaPrefabs();
            GameHost.Frames(2);
        }

        protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, was {actual}");

        protected static List<ItemDrop> Drops() => (List<ItemDrop>)HarmonyLib.AccessTools.Field(typeof(ItemDrop), "s_instances").GetValue(null);

        /// <summary>Places a prefab in the world for this test; it is removed when the test ends.</summary>
        protected GameObject Spawn(string prefabName, Vector3 position, float yaw = 0f)
        {
            GameObject spawned = GameHost.Spawn(prefabName, position, yaw);
            m_spawned.Add(spawned);
            return spawned;
        }

        public virtual void Dispose()
        {
            foreach (GameObject spawned in m_spawned) UnityEngine.Object.DestroyImmediate(spawned);
            GameHost.Frames(1);
        }
    }
}
