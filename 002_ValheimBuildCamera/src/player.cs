using System;
using System.Reflection;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using HarmonyLib;

using static Valheim_Build_Camera.player;
using static ItemDrop;
using static CraftingStation;

namespace Valheim_Build_Camera
{
    [HarmonyPatch]
    public class player
    {
        // set custom player build range
        [HarmonyPatch(typeof(Player), "UpdatePlacement")]
        [HarmonyPrefix]
        public static void setRangePlayer(ref Player __instance)
        {
            // update avatar player build range
            __instance.m_maxPlaceDistance = ModSettings.getCfg.floatRangeBuildAvatar;
        }


        // update player interaction if in build mode
        [HarmonyPatch(typeof(Player), "Update")]
        [HarmonyPrefix]
        public static Boolean getPlayerItem(ref Player __instance)
        {
            // Returned rather than taken by ref: Harmony 2.4.3 emits invalid code for a by-ref
            // __runOriginal.
            Boolean __runOriginal;
            // only work for local player and local player is not null
            if (BuildMode.isLocalPlayer(in __instance) == true &&
                BuildMode.isInBuildMode() == true)
            {
                // disable build mode if tool not equipped
                if (BuildMode.noToolEquipped(in __instance) == true)
                {
                    // Leaves build mode as soon as the tool is removed, for example by hotbar or
                    // death, so the camera never stays free without a tool.
                    BuildMode.disableBuildMode(true);
                    // run original player method while build mode off
                    __runOriginal = true;
                }
                else
                {
                    // skip original player method while build mode on
                    __runOriginal = false;

                    // block player actions
                    if (Traverse.Create(__instance).Method("TakeInput").GetValue<Boolean>() == false)
                        return __runOriginal;

                    // hot bar inventory support
                    for (Int32 i = 1; i <= 8; i++)
                    {
                        // The game's own hotbar handling is skipped with the original Update, so
                        // keys 1 to 8 and their alternates are read here.
                        if (ZInput.GetButtonDown(String.Format("Hotbar{0}", i)) ||
                            ZInput.GetButtonDown(String.Format("Hotbar{0}Alt", i)))
                        {
                            __instance.UseHotbarItem(i);
                        }
                    }

                    // hide weapons
                    if (ZInput.GetButton("Hide") == true)
                    {
                        // These getters are not public, so reflection is used; a rename in the
                        // game makes Invoke fail here.
                        MethodInfo mInfoGetRightItem = AccessTools.Method(typeof(Player), "GetRightItem");
                        MethodInfo mInfoGetLeftItem = AccessTools.Method(typeof(Player), "GetLeftItem");

                        ItemData itemRight = mInfoGetRightItem.Invoke(__instance, null) as ItemData;
                        ItemData itemLeft = mInfoGetLeftItem.Invoke(__instance, null) as ItemData;

                        // Items are not hidden while an attack is running, to avoid cutting off
                        // its animation.
                        if ((itemRight != null || itemLeft != null) && __instance.InAttack() == false)
                            __instance.HideHandItems(displayMessage: false, force: true);
                    }

                    // hover and interaction with camera
                    if (ModSettings.getCfg.boolCamInteractEnable && GameCamera.instance != null)
                    {
                        // The hover fields are written through Traverse, so the game's own
                        // interaction code sees what the camera aims at instead of what the avatar
                        // aims at.
                        Traverse<GameObject> hovering = Traverse.Create(__instance).Field<GameObject>("m_hovering");
                        Traverse<Character> hoveringCreature = Traverse.Create(__instance).Field<Character>("m_hoveringCreature");

                        Int32 m_interactMask = Traverse.Create(__instance).Field<Int32>("m_interactMask").Value;

                        // Hover is cleared every frame, so a target is only kept while the ray
                        // still hits it.
                        hovering.Value = null;
                        hoveringCreature.Value = null;

                        Vector3 position = GameCamera.instance.transform.position;
                        Vector3 forward = GameCamera.instance.transform.forward;

                        // Casts up to 50 units from the camera, ignoring hits on the avatar's own
                        // rigidbody.
                        if (Physics.Raycast(position, forward, out RaycastHit hitInfo, 50f, m_interactMask) &&
                            (!hitInfo.collider.attachedRigidbody ||
                            hitInfo.collider.attachedRigidbody.gameObject != __instance.gameObject))
                        {
                            GameObject gameObject = hitInfo.collider.gameObject;
                            // Only pickables and dropped items become hover targets, so camera
                            // interaction cannot open doors, chests or stations.
                            if (gameObject.GetComponentInParent<Pickable>() != null ||
                                gameObject.GetComponentInParent<ItemDrop>() != null)
                            {
                                Hoverable componentInParent = gameObject.GetComponentInParent<Hoverable>();
                                if (componentInParent != null)
                                {
                                    // default interaction distance
                                    Single dfltPlrDistance = ModSettings.getCfg.floatCamInteractDistance;

                                    // construction specific interaction distance, fix slow response small building
                                    Single addWorkBenchDistance = componentInParent.GetHoverOffset();

                                    // if distance camera to object hit <= interaction radius to camera plus radius to object itselve
                                    if (Vector3.Distance(position, hitInfo.point) < dfltPlrDistance + addWorkBenchDistance)
                                    {
                                        // Picks the object that holds the Hoverable, falling back
                                        // to the rigidbody's object and then to the collider.
                                        if (hitInfo.collider.GetComponent<Hoverable>() != null)
                                            hovering.Value = hitInfo.collider.gameObject;
                                        else if (hitInfo.collider.attachedRigidbody)
                                            hovering.Value = hitInfo.collider.attachedRigidbody.gameObject;
                                        else
                                            hovering.Value = hitInfo.collider.gameObject;
                                    }
                                }
                            }
                        }
                    }

                    // action with camera key
                    if ((ZInput.GetButtonDown("Use") ||
                         ZInput.GetButtonDown("JoyUse")) &&
                        Hud.InRadial() == false &&
                        ModSettings.getCfg.boolCamInteractEnable == true)
                    {
                        // activate hover again to get a target if used in the same button call
                        GameObject hoverObject = __instance.GetHoverObject();
                        // Null when nothing was hit within range this frame.
                        if (hoverObject != null)
                        {
                            // Holding the alternate place button passes the alternate flag to
                            // Interact.
                            Boolean alternativ = ZInput.GetButton("AltPlace") || ZInput.GetButton("JoyAltPlace");

                            // get interactable
                            Interactable interactable = hoverObject.GetComponentInParent<Interactable>();
                            if (interactable != null)
                            {
                                if (interactable.Interact(__instance, false, alternativ) == true)
                                {
                                    // anim interact
                                    MethodInfo mInfoDoInteractAnimation = AccessTools.Method(typeof(Player), "DoInteractAnimation");
                                    // The interact animation is only played when Interact reports
                                    // success.
                                    mInfoDoInteractAnimation.Invoke(__instance, new object[] { (interactable as MonoBehaviour).gameObject });
                                }
                            }
                        }
                    }

                    // camera world item pickup in radius
                    if (ModSettings.getCfg.boolCamAutoPickupEnable &&
                        GameCamera.instance != null &&
                        __instance.IsTeleporting() == false)
                    {
                        Vector3 position = GameCamera.instance.transform.position;
                        Single dist = ModSettings.getCfg.floatCamAutoPickupRadius;

                        // Searches only the "item" layer, so buildings and creatures are never
                        // collected.
                        Int32 mask = LayerMask.GetMask("item");
                        Collider[] hitColliders = Physics.OverlapSphere(position, dist, mask);

                        foreach (Collider hitCollider in hitColliders)
                        {
                            // Dropped items keep their ItemDrop on the rigidbody's object, so a
                            // collider with no rigidbody cannot be one.
                            if (!hitCollider.attachedRigidbody)
                                continue;

                            ItemDrop item = hitCollider.attachedRigidbody.GetComponent<ItemDrop>();
                            if (item == null || !item.m_autoPickup || item.IsPiece())
                                continue;

                            if (!item.CanPickup())
                            {
                                // If another client owns the item, ownership is requested and the
                                // pickup is tried again on a later frame.
                                item.RequestOwn();
                                continue;
                            }
                            item.Load();

                            // A full inventory leaves the item on the ground.
                            if (__instance.GetInventory().CanAddItem(item.m_itemData))
                            {
                                __instance.Pickup(item.gameObject, autoequip: true, playeffects: true);
                            }
                        }
                    }

                    // UpdatePlacement is called by hand because the original Update is skipped;
                    // without it the build piece preview and placement stop working.
                    AccessTools.Method(typeof(Player), "UpdatePlacement").Invoke(__instance, new object[] { true, Time.deltaTime }); // call build menu
                }
            }
            else
            {
                __runOriginal = true;
            }
            return __runOriginal;
        }

        // switch modes
        [HarmonyPatch(typeof(Player), "Update")]
        [HarmonyPostfix]
        public static void switchController(ref Player __instance)
        {
            // only update for local player
            if (BuildMode.isLocalPlayer(in __instance) == false) return;

            // check the esc menu with bool vars if play is runnnung
            Boolean escMenuVisible = Menu.instance != null && Menu.instance.m_root.gameObject.activeSelf;

            // The settings key is ignored while the escape menu is open or the player is
            // teleporting, asleep, dead or in a cutscene.
            if (escMenuVisible == false && BuildMode.playerIsBlocked(__instance) == false &&
                ModSettings.getCfg.ksKeyBuildModeSettings.IsDown() == true)
            {
                // open settings menu
                BuildCameraUi.windowConfigs.toggleMenu();
            }
            else
            {
                // update text build inputs
                Boolean anyToolEquipped = BuildMode.isToolEquipped(in __instance);
                // The hint is refreshed every frame, even while the settings window is open.
                BuildCameraUi.windowHint.hintBuildCamera.setBuildCamHint(anyToolEquipped, __instance);

                // stop here if settings menu is open
                if (BuildCameraUi.windowConfigs.isOpen) return;

                // handle switch build camera input
                if ((ModSettings.getCfg.ksKeyBuildModeSwitch.IsDown() ||
                    ControllerPatches.stateController.switchByController) &&
                    Traverse.Create(__instance).Method("TakeInput").GetValue<Boolean>())
                {
                    // check for buildstation and equipped tool and if nobody installed build mode
                    if (!BuildMode.isInBuildMode() && BuildMode.isToolEquipped(in __instance) && BuildMode.isBuildStationInRange(in __instance))
                    {
                        // prepare to turn on build mode to action next update refresh
                        BuildMode.enableBuildMode();
                    }
                    // if build mode enabled
                    else if (BuildMode.isInBuildMode())
                    {
                        // always show, reason build camera hud stays and player can not see reason after camera breaks
                        BuildMode.disableBuildMode(true);
                    }
                }
            }
        }

        // ensure that buildCamera will detect damage
        [HarmonyPatch(typeof(Player), "OnDamaged")]
        [HarmonyPostfix]
        public static void OnPlayerDamaged(Player __instance)
        {
            // ensure calculates once per reason
            if (BuildMode.isLocalPlayer(in __instance) == true &&
                BuildMode.isInBuildMode() == true)
            {
                // Any damage ends build mode so the player can react with their avatar.
                BuildMode.disableBuildMode(true);
                BuildCameraUi.stateMessage.warnAttack();
            }
        }

        // update input in native game framework
        [HarmonyPatch(typeof(PlayerController), "TakeInput")]
        [HarmonyPrefix]
        public static Boolean inputPlayerController(ref Boolean __result)
        {
            // block movements of avatar if config menu in buld mode is open,
            // returning false blocks starting an original method PlayerController.TakeInput
            if (BuildCameraUi.windowConfigs.isOpen == true)
            {
                // TakeInput being false stops the avatar from walking while keys steer the camera
                // or the settings window.
                __result = false;
                return false;
            }
            // block movements of avatar in build mode,
            // returning false blocks starting an original method PlayerController.TakeInput
            else if (BuildMode.isInBuildMode())
            {
                __result = false;
                return false;
            }
            // update movements of avatar outside build mode
            else
            {
                return true;
            }
        }
    }
}
