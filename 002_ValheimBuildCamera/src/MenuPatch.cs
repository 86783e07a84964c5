using System;

using UnityEngine;
using UnityEngine.UI;

using HarmonyLib;

namespace Valheim_Build_Camera
{
    [HarmonyPatch]
    public class MenuPatch
    {
        // prevent player to escape with menu key from build mode
        [HarmonyPatch(typeof(Menu), nameof(Menu.IsVisible))]
        [HarmonyPrefix]
        public static Boolean isVisible(ref Boolean __result)
        {
            // returning false blocks starting an original method Menu.IsVisible
            // if build camera is open, override return value
            if (BuildCameraUi.windowConfigs.isOpen == true)
            {
                // Reporting the menu as open keeps the escape key from opening the game menu on
                // top of the settings window.
                __result = true;
                // With a bool-returning prefix, returning false is what skips the original method.
                return false;
            }
            else
                return true;
        }

        // prevent player to escape with menu key from build mode
        [HarmonyPatch(typeof(Menu), nameof(Menu.IsActive))]
        [HarmonyPrefix]
        public static Boolean isActive(ref Boolean __result)
        {
            // returning false blocks starting an original method Menu.IsActive
            // if build camera is open, override return value
            if (BuildCameraUi.windowConfigs.isOpen == true)
            {
                __result = true;
                return false;
            }
            else
                return true;
        }
    }
}
