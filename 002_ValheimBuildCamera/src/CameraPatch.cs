using System;

using UnityEngine;
using UnityEngine.UI;

using HarmonyLib;

using static Valheim_Build_Camera.gosub;

namespace Valheim_Build_Camera
{
    [HarmonyPatch]
    public class CameraPatch
    {
        // update camera position
        [HarmonyPatch(typeof(GameCamera), "UpdateCamera")]
        [HarmonyPrefix]
        public static void updateCamera(ref GameCamera __instance, ref Boolean __runOriginal)
        {
            // if build mode is enabled, update build camera
            if (isInBuildMode())
            {
                // Runs with unscaled time so the camera keeps moving while the game's time scale
                // is slowed or zero.
                updateBuildCamera(Time.unscaledDeltaTime, ref __instance);
                // Skipping the original stops the game from pulling the camera back behind the
                // avatar on the same frame.
                __runOriginal = false;
            }
            else
            {
                __runOriginal = true;
            }
        }
    }
}
