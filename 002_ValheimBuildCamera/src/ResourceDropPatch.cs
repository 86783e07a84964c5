using System;

using UnityEngine;

using HarmonyLib;

using static Valheim_Build_Camera.BuildMode;

namespace Valheim_Build_Camera
{
    [HarmonyPatch]
    public class ResourceDropPatch
    {
        // drop resources at player instead of beam me up scotty!
        [HarmonyPatch(typeof(Piece), nameof(Piece.DropResources))]
        [HarmonyPrefix]
        public static void dropToPlayer(ref Piece __instance)
        {
            // if build mode is enabled, drop resources at player
            if (isInBuildMode() && Player.m_localPlayer != null && ModSettings.getCfg.boolResourceToPlayer)
            {
                // The piece is moved before its own drop logic runs, so the resources spawn at the
                // avatar and not at a piece that may be far from it.
                Vector3 pos = Player.m_localPlayer.transform.position;
                // Scatters the drops up to 0.2 units each way on x and z so they do not stack on
                // one point, and lifts them 0.1 above the feet so they spawn just above the
                // ground.
                Single range = 0.2f;

                Vector3 target = new Vector3(
                    pos.x + UnityEngine.Random.Range(-range, range),
                    pos.y + 0.1f,
                    pos.z + UnityEngine.Random.Range(-range, range)
                );

                __instance.transform.position = target;
            }
        }
    }
}
