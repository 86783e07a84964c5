/*
 * Gamepad handling for the build camera: a check for the toggle button chord, the chord's label
 * for each pad family, and ZInput prefixes that make chosen buttons read as released. While the
 * settings window is open, every button press whose name starts with "Joy" reads as not pressed.
 * In build mode, JoyHide and JoyCrouch read as not pressed for both GetButtonDown and GetButton,
 * for every caller.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using HarmonyLib;

using Valheim.SettingsGui;


namespace Valheim_Build_Camera
{
    public class ControllerPatches
    {
        public class stateController
        {
            public static Boolean switchByController
            {
                // True only on the frame one left button goes down while the other is already
                // held, so pressing both in either order fires once.
                get => ZInput.GetButtonDown("JoyLBumper") && ZInput.GetButton("JoyLTrigger") ||
                       ZInput.GetButtonDown("JoyLTrigger") && ZInput.GetButton("JoyLBumper");
            }

            public static String txtButton
            {
                // The glyph setting decides first; if no glyph matches, the connected gamepad type
                // decides, and "LB + LT" is the fallback.
                get => ZInput.CurrentGlyph == GamepadGlyphs.PlayStation ? "L1 + L2" :
                       ZInput.CurrentGlyph == GamepadGlyphs.Switch ? "L + ZL" :
                       ZInput.CurrentGlyph == GamepadGlyphs.Xbox ? "LB + LT" :
                       ZInput.ConnectedGamepadType == GamepadType.PlayStation4 ||
                       ZInput.ConnectedGamepadType == GamepadType.PlayStation5 ? "L1 + L2" :
                       ZInput.ConnectedGamepadType == GamepadType.Switch ? "L + ZL" :
                       "LB + LT";
            }
        }

        // disable game input if build camera running
        [HarmonyPatch]
        public class gameController
        {
            [HarmonyPatch(typeof(ZInput), nameof(ZInput.GetButtonDown))]
            [HarmonyPrefix]
            public static Boolean menuControllerHandle(String name, ref Boolean __result)
            {
                // if menu is open in build mode, block gamepad button press
                if (BuildCameraUi.windowConfigs.isOpen == true)
                {
                    if (name.StartsWith("Joy") == true)
                    {
                        // Setting __result and returning false skips ZInput.GetButtonDown;
                        // returning true lets it run normally.
                        __result = false;
                        return false;
                    }
                }

                // if build mode is open, block specific button usage for hide and crouch
                if (BuildMode.isInBuildMode() &&
                   (name == "JoyHide" ||
                    name == "JoyCrouch"))
                {
                    __result = false;
                    return false;
                }
                return true;
            }

            /// <summary>
            /// The same hide and crouch block, applied to held buttons; the open-window block above
            /// covers only presses.
            /// </summary>
            [HarmonyPatch(typeof(ZInput), nameof(ZInput.GetButton))]
            [HarmonyPrefix]
            public static Boolean blockHoldButtonsInBuildMode(String name, ref Boolean __result)
            {
                // if build mode is open, block specific button usage for hide and crouch
                if (BuildMode.isInBuildMode() &&
                   (name == "JoyHide" ||
                    name == "JoyCrouch"))
                {
                    __result = false;
                    return false;
                }
                return true;
            }
        }
    }
}
