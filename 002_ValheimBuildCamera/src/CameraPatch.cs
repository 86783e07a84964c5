using System;

using UnityEngine;
using UnityEngine.UI;

using HarmonyLib;

using static Valheim_Build_Camera.BuildMode;

namespace Valheim_Build_Camera
{
    [HarmonyPatch]
    public class CameraPatch
    {
        // update camera position
        [HarmonyPatch(typeof(GameCamera), "UpdateCamera")]
        [HarmonyPrefix]
        public static Boolean updateCamera(ref GameCamera __instance)
        {
            // Returned rather than taken by ref: Harmony 2.4.3 emits invalid code for a by-ref
            // __runOriginal.
            Boolean __runOriginal;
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
            return __runOriginal;
        }
    }
}
