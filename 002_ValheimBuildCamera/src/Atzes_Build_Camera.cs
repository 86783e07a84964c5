/*
 * BepInEx plugin entry point limited to valheim.exe: on Awake it loads settings, attaches the
 * settings window component, then applies all Harmony patches in this assembly.
 */
using System.Reflection;

using BepInEx;

using HarmonyLib;

namespace Valheim_Build_Camera
{
    [BepInPlugin(kernal.AppInfo.appMID, kernal.AppInfo.appPLN, kernal.AppInfo.appVER)]
    [BepInProcess("valheim.exe")]
    [HarmonyPatch]

    public class Atzes_Build_Camera : BaseUnityPlugin
    {
        private void Awake()
        {
            values.getValues();
            this.gameObject.AddComponent<BuildCameraUi.windowConfigs>();

            // The Harmony id reuses the plugin's GUID constant.
            var loadedPatches = new Harmony(kernal.AppInfo.appMID);
            loadedPatches.PatchAll(Assembly.GetExecutingAssembly());
        }
    }
}
