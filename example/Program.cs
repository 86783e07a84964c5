// The mod loader's part: boots the stand-in game, creates both plug-ins as BepInEx does, lets Jotunn
// announce the vanilla prefabs, runs a few frames and prints what the plug-ins logged.
using System.IO;
using System.Linq;
using StandIn;

string configPath = Path.Combine(Path.GetTempPath(), "valheim-plugins-example", "config");
GameHost.Boot(configPath);
GameHost.LoadPlugin<AnimalFeedingTrough.AnimalFeedingTroughPlugin>();
GameHost.LoadPlugin<Valheim_Build_Camera.Atzes_Build_Camera>();
GameHost.AnnounceVanillaPrefabs();
GameHost.Frames(10);

foreach (string line in GameHost.Log) System.Console.WriteLine(line);
System.Console.WriteLine("Patched methods: " + string.Join(", ", HarmonyLib.Harmony.GetAllPatchedMethods()
    .Select(m => m.DeclaringType.Name + "." + m.Name).Distinct().OrderBy(n => n)));
System.Console.WriteLine("Config file: " + Path.Combine(configPath, "Briritor's Build Camera.cfg"));
