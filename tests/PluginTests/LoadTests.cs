/*
 * Checks, after the shared boot, that both plug-ins announce themselves in the captured log with
 * no Unity error, and that Harmony lists each plug-in's ID as an owner of the game methods it
 * patches.
 */
using System.Linq;
using HarmonyLib;
using StandIn;
using Xunit;

namespace PluginTests
{
    public class LoadTests : HostTest
    {
        [Fact]
        public void BothPluginsLoadAndPatchTheGame()
        {
            Assert.Contains("[Info   :   BepInEx] Loading [Animal Feeding Trough 1.0.5]", GameHost.Log);
            Assert.Contains("[Info   :   BepInEx] Loading [Briritor's Build Camera 2.4.1]", GameHost.Log);
            Assert.DoesNotContain(GameHost.Log, line => line.StartsWith("[Error  :Unity]"));
            // GetPatchInfo gives null for an unpatched method, so this falls back to an empty
            // array and the checks below fail cleanly instead of throwing.
            string[] owners(System.Reflection.MethodBase method) => Harmony.GetPatchInfo(method)?.Owners.ToArray() ?? new string[0];
            Assert.Contains("selvero.animalfeedingtrough", owners(AccessTools.Method(typeof(ZNetScene), "CreateObject")));
            Assert.Contains("selvero.animalfeedingtrough", owners(AccessTools.Method(typeof(WearNTear), "Damage")));
            Assert.Contains("AtzesBuildCamMod", owners(AccessTools.Method(typeof(GameCamera), "UpdateCamera")));
            Assert.Contains("AtzesBuildCamMod", owners(AccessTools.Method(typeof(Player), "Update")));
            // This counts patched methods from both plug-ins together.
            Assert.Equal(24, Harmony.GetAllPatchedMethods().Count());
        }
    }
}
