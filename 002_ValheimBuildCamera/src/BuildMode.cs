using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using Random = UnityEngine.Random;

using HarmonyLib;

using static CraftingStation;

namespace Valheim_Build_Camera
{
    /// <summary>
    /// Holds shared build mode state; everything is static, so there is one camera state per game
    /// process.
    /// </summary>
    public class BuildMode
    {
        // create holder for the gameobject
        private static GameObject gadgetBuildCamera;

        // create BuildCamera mode
        public static Boolean isBuildMode = false;

        // build camera view angle
        private struct BuildCameraView
        {
            /// <summary>
            /// Pitch in degrees, kept within -89 to 89 by the view update.
            /// </summary>
            public Single x;
            /// <summary>
            /// Yaw in degrees, not wrapped, so it grows without limit while the view keeps turning
            /// one way.
            /// </summary>
            public Single y;
        }

        // create a instance of camera angle
        private static BuildCameraView viewCam = new BuildCameraView { x = 0f, y = 0f };

        // player valid check
        public static Boolean isInBuildMode() =>
            Player.m_localPlayer && isBuildMode;


        // turn build mode off
        public static void disableBuildMode(Boolean showInfo)
        {
            // The flag is cleared before setBuildGadget runs, because that method removes the
            // gadget only when build mode is off.
            isBuildMode = false;

            GameCamera gc = GameCamera.instance;
            if (GameCamera.instance != null)
            {
                // update lights of build camera
                setBuildGadget(ref gc);
            }

            // show disable message
            if (showInfo && Player.m_localPlayer != null)
            {
                BuildCameraUi.stateMessage.disableBuildCam();
            }
        }

        // turn build mode on
        public static void enableBuildMode()
        {
            // The flag is set first so setBuildGadget sees build mode as on and creates the light
            // and demister.
            isBuildMode = true;

            GameCamera gc = GameCamera.instance;
            if (GameCamera.instance != null)
            {
                // adds lights to build camera
                setBuildGadget(ref gc);
            }

            // set camera position to player view on build start
            if (Player.m_localPlayer != null && Player.m_localPlayer.m_eye != null)
            {
                // get eye camera angle
                Quaternion qEuler = Player.m_localPlayer.m_eye.transform.rotation;

                // if the eye pitch is higher is on the other end of the circle <180, -360
                Single valX = qEuler.eulerAngles.x > 180f ? qEuler.eulerAngles.x - 360f : qEuler.eulerAngles.x;

                // set player view in build camera
                viewCam.x = valX;
                // Pitch reads 350 for looking 10 degrees up; the code above turns that into -10 so
                // the clamp to -89..89 works.
                viewCam.y = qEuler.eulerAngles.y;
            }

            // show enable message
            if (Player.m_localPlayer != null)
            {
                BuildCameraUi.stateMessage.enableBuildCam();
            }
        }



        // update camera position and rotation in build mode
        public static void updateBuildCamera(Single dt, ref GameCamera __instance)
        {
            // if menu active then disable camera control
            if (
                BuildCameraUi.windowConfigs.isOpen == true ||
                Game.IsPaused()                       ||
                Menu.IsActive()             == true   ||
                Menu.IsVisible()            == true   ||
                Console.IsVisible()         == true   ||
                Hud.IsPieceSelectionVisible()
            )
                return;

            // create movement based on input
            Vector3 movement = untransformedMovementVector(dt);

            // apply movement
            __instance.transform.position += movement;

            // if new pos is out of build station range, get new pos in range
            stayNearWorkbench(ref __instance);

            // if the build cam is to deep in ground, fix new position
            stayNearGround(ref __instance);

            // update camera view direction
            __instance.transform.rotation = updateBuildCameraViewDirection(dt);
        }



        private static Quaternion updateBuildCameraViewDirection(Single dt)
        {
            // mouse input for camera
            if (ZInput.IsMouseActive() == true)
            {
                // get mouse input
                Single mouseSens = PlatformPrefs.GetFloat("MouseSensitivity", PlayerController.m_mouseSens);
                Boolean invertedMouse = PlatformPrefs.GetInt("InvertMouse", 0) == 1;

                // format mouse directions
                Vector2 mouseVector = ZInput.GetMouseDelta();

                // apply mouse input to build camera vars
                viewCam.y += mouseSens * mouseVector.x;
                // An inverted mouse flips the sign, so moving the mouse up lowers the view instead
                // of raising it.
                Single valInvert = invertedMouse == true ? -1 : 1;
                Single valSettingsMouse = viewCam.x - (valInvert * (mouseSens * mouseVector.y));
                // Clamping short of 90 stops the view from flipping over at straight up or down.
                viewCam.x = Mathf.Clamp(valSettingsMouse, -89f, 89f); // limit up and down view
            }

            // joystick input for camera
            if (ZInput.IsGamepadActive() == true)
            {
                // lock the ingame camera for controller input, this will ignore also native mouse input
                PlayerController.cameraDirectionLock = Vector2.zero;

                // rebuild relative camera position avatar center mode
                if (ZInput.GetButton("JoyRotate"))
                {
                    // get base direction and apply turn to the side
                    Quaternion qWorldViewCamY = Quaternion.Euler(0f, viewCam.y, 0f);
                    // apply turn up and down
                    Quaternion qWorldViewCamX = Quaternion.Euler(viewCam.x, 0f, 0f);
                    // send camera rotation to write the values
                    return qWorldViewCamY * qWorldViewCamX;
                }

                // get controller stick sensitivity
                Single joySens = PlatformPrefs.GetFloat("GamepadSensitivity", PlayerController.m_gamepadSens);

                // check the controller inverts
                Boolean invertedMouse = PlatformPrefs.GetInt("InvertMouse", 0) == 1;
                // These names look swapped: valInvertY is taken from the X invert setting and
                // applies to yaw.
                Boolean invertedCameraX = PlatformPrefs.GetInt("InvertCameraX", 0) == 1;
                Boolean invertedCameraY = PlatformPrefs.GetInt("InvertCameraY", invertedMouse ? 1 : 0) == 1;

                Single valInvertY = invertedCameraX ? -1f :
                                    1f;

                // Uninverted, pushing the stick up gives -1, which raises the view because the
                // pitch has its sign flipped below.
                Single valInvertX = invertedCameraY ? 1f :
                                    -1f;

                // create controller vector for camera rotation
                viewCam.y += ZInput.GetJoyRightStickX() * 110f * dt * joySens * valInvertY;
                // Turns at 110 degrees per second at full stick and sensitivity 1; for example,
                // 0.5 seconds at full stick gives 55 degrees.
                Single valSettingsJoyStickCam = viewCam.x - (ZInput.GetJoyRightStickY() * 110f * dt * joySens * valInvertX);
                viewCam.x = Mathf.Clamp(valSettingsJoyStickCam, -89f, 89f); // limit up and down view
            }

            // turn side and up and down
            Quaternion horizontal = Quaternion.Euler(0f, viewCam.y, 0f);
            Quaternion vertical = Quaternion.Euler(viewCam.x, 0f, 0f);

            // send rotation in next update ...
            return horizontal * vertical;
        }


        private static Vector3 untransformedMovementVector(Single dt)
        {
            // key direction movement
            Vector3 movement = Vector3.zero;

            // create base direction for build camera movement
            Vector3 f = GameCamera.instance.transform.forward;
            // Moves along the camera's own axes, so looking down and pressing forward also drops
            // the camera.
            Vector3 r = GameCamera.instance.transform.right;
            Vector3 u = Vector3.up;

            // get keyboard input
            if (ZInput.GetButton("Left")) movement -= r;
            if (ZInput.GetButton("Right")) movement += r;
            if (ZInput.GetButton("Forward")) movement += f;
            if (ZInput.GetButton("Backward")) movement -= f;
            // Keys are normalized so diagonals are not faster; stick and vertical input are added
            // afterwards and are not normalized.
            movement.Normalize();

            // update joystick input
            movement += r * ZInput.GetJoyLeftStickX();
            // The stick's Y sign is opposite to forward, hence the subtraction.
            movement -= f * ZInput.GetJoyLeftStickY();

            // get input up and down, camera depended
            if (ZInput.GetButton("Jump") || ZInput.GetButton("JoyJump")) movement += u;
            // Crouch is used for descending here, which is why the JoyCrouch button is blocked for
            // the avatar.
            if (ZInput.GetButton("Crouch") || ZInput.GetButton("JoyCrouch")) movement -= u;

            // create move speed based on avatar speed
            Single speed = (ZInput.GetButton("Run") || ZInput.GetButton("JoyRun")) ? Player.m_localPlayer.m_runSpeed : Player.m_localPlayer.m_walkSpeed;

            // create movement speed and multipler factor
            return movement * (dt * speed * ModSettings.getCfg.floatCamSpeedMultiplier);
        }

        // player collision with object check
        public static Boolean playerIsBlocked(Player p) =>
            p.IsTeleporting() ||
            p.IsSleeping() ||
            p.IsDead() ||
            p.InCutscene();


        /// <summary>
        /// Holds a copy of a station's data at the moment of lookup, with the distance measured to
        /// the point that was queried.
        /// </summary>
        public struct nearbyCraftingStation
        {
            public Vector3 position;
            public Single distance;
            public Single rangeBuild;
        }


        // configure build camera gadgets
        private static void setBuildGadget(ref GameCamera gc)
        {
            // toggle gadgets on/off by camera filter settings
            if (isBuildMode && (ModSettings.getCfg.boolBuildLight || ModSettings.getCfg.boolBuildDemist))
            {
                // create a new build camera gadget
                if (gadgetBuildCamera == null)
                {
                    // It is parented to the camera with local offsets kept, so the light and
                    // demister follow the view.
                    gadgetBuildCamera = new GameObject(kernal.AppInfo.objGadget);
                    gadgetBuildCamera.transform.SetParent(gc.transform, false);

                    if (ModSettings.getCfg.boolBuildLight)
                    {
                        // simple spot lights
                        Light light = gadgetBuildCamera.AddComponent<Light>();
                        light.type = LightType.Spot;
                        light.spotAngle = ModSettings.getCfg.floatBuildLightFOV;
                        light.intensity = ModSettings.getCfg.floatBuildLightIntensity;
                        light.range = ModSettings.getCfg.floatBuildLightRange;
                    }

                    if (ModSettings.getCfg.boolBuildDemist)
                    {
                        GameObject gadgetDemist = new GameObject(kernal.AppInfo.objDemist);
                        gadgetDemist.transform.SetParent(gadgetBuildCamera.transform, false);
                        gadgetDemist.transform.localPosition = new Vector3(0f, 0f, 1.5f);

                        ParticleSystemForceField force = gadgetDemist.AddComponent<ParticleSystemForceField>();
                        force.shape = ParticleSystemForceFieldShape.Sphere;
                        // Demist range is limited to 5..255, and the force field fades out over a
                        // further 5 units.
                        force.startRange = Mathf.Clamp(ModSettings.getCfg.floatBuildDemistRange, 5f, 255f);
                        force.endRange = Mathf.Clamp(ModSettings.getCfg.floatBuildDemistRange, 5f, 255f) + 5;
                        force.gravityFocus = 0.5f;

                        Demister d = gadgetDemist.AddComponent<Demister>();
                        // Zero delay makes the demister switch its force field off at once when it
                        // is destroyed.
                        d.m_disableForcefieldDelay = 0;
                    }
                }
            }
            // destroy the gadget on discharge ...
            else if (gadgetBuildCamera != null)
            {
                // Settings take effect only after a toggle: an existing gadget is reused and not
                // rebuilt while build mode stays on.
                UnityEngine.Object.Destroy(gadgetBuildCamera);
                gadgetBuildCamera = null;
            }
        }



        public static Boolean isLocalPlayer(in Player player) =>
            Player.m_localPlayer && player == Player.m_localPlayer;


        /// <summary>
        /// The item must both be in the tool name set and be of tool type; null gives false.
        /// </summary>
        private static Boolean isTool(in ItemDrop.ItemData itemData) =>
            tools.toolSet.Contains(itemData?.m_shared.m_name) &&
            itemData?.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Tool;

        public static Boolean isToolEquipped(in Player player)
        {
            // Reads the private right hand field, so a tool held in the left hand does not count.
            FieldInfo m_right_item = typeof(Player).GetField("m_rightItem", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            return isTool(m_right_item.GetValue(player) as ItemDrop.ItemData);
        }

        public static Boolean noToolEquipped(in Player player) => !isToolEquipped(in player);


        // search the build stations in range
        private static nearbyCraftingStation? getNearestBuildStation(in Vector3 playerOrCamera)
        {
            // find all of the crafting stations
            FieldInfo m_allStations = typeof(CraftingStation).GetField("m_allStations", BindingFlags.NonPublic | BindingFlags.Static);
            // Stations of every type are included; the nearest one decides, whatever its build
            // range.
            List<CraftingStation> allStations = m_allStations.GetValue(null) as List<CraftingStation>;

            // if any station exists on map filter for nearest
            if (allStations == null || allStations.Count == 0)
                return null;

            // collect all stations availible in list
            List<nearbyCraftingStation> stations = new List<nearbyCraftingStation>();
            // The list is sorted only after every station has been measured; at least one entry
            // always exists here.
            foreach (CraftingStation c in allStations)
            {
                stations.Add(new nearbyCraftingStation
                {
                    position = c.transform.position,
                    distance = Vector3.Distance(c.transform.position, playerOrCamera),
                    rangeBuild = c.m_rangeBuild
                });
            }

            // order by distance to player
            IEnumerable<nearbyCraftingStation> orderedStations = stations.OrderBy(x => x.distance);

            // return first station entri
            return orderedStations.First();
        }

        // check build station state
        public static Boolean isBuildStationInRange(in Player player)
        {
            // Measured from the avatar; at exactly the build range the station still counts as in
            // range.
            nearbyCraftingStation? nearestBuildStation = getNearestBuildStation(player.transform.position);

            if (nearestBuildStation != null)
            {
                nearbyCraftingStation availiableBuildStation = (nearbyCraftingStation)nearestBuildStation;

                return availiableBuildStation.distance <= availiableBuildStation.rangeBuild;
            }

            return false;
        }



        // move build camera near a build station if out of range
        private static void stayNearWorkbench(ref GameCamera __instance)
        {
            // The camera is measured from its own position, unlike the avatar check used to enter
            // build mode.
            nearbyCraftingStation? nearestBuildStation = getNearestBuildStation(__instance.transform.position);

            if (nearestBuildStation != null)
            {
                nearbyCraftingStation availiableBuildStation = (nearbyCraftingStation)nearestBuildStation;

                // The camera is kept within the station's build range times the multiplier.
                if (availiableBuildStation.distance > availiableBuildStation.rangeBuild * ModSettings.getCfg.floatCamRangeMultier)
                {
                    // current distance too far away in metrics, fix position by simple mathe
                    Single diff = availiableBuildStation.distance - (availiableBuildStation.rangeBuild * ModSettings.getCfg.floatCamRangeMultier);
                    Vector3 delta = availiableBuildStation.position - __instance.transform.position;
                    // Pulls the camera toward the station by exactly the overshoot: 45 away with a
                    // limit of 40 moves it 5 toward the station.
                    Vector3 update = diff * delta.normalized;
                    __instance.transform.position = __instance.transform.position + update;
                }
            }
            else
            {
                // If the last station is gone, build mode ends.
                disableBuildMode(true);
            }
        }

        // prevent camera from diving into ground
        private static void stayNearGround(ref GameCamera __instance)
        {
            // Nothing happens if the ground height is unknown, for example where the zone is not
            // loaded.
            if (ZoneSystem.instance.GetGroundHeight(__instance.transform.position, out Single height))
            {
                if (__instance.transform.position.y < height - ModSettings.getCfg.floatMaxGroundDive)
                {
                    // set position
                    Vector3 updatePos = __instance.transform.position;
                    // The camera is held at most floatMaxGroundDive below the ground: with ground
                    // at 30 and a dive of 2, y cannot go under 28.
                    updatePos.y = height - ModSettings.getCfg.floatMaxGroundDive;
                    __instance.transform.position = updatePos;
                }
            }
        }
    }
}
