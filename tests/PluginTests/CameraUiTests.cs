/*
 * Checks what the build camera shows and does beyond flying: the hint frame on the HUD, hovering
 * and using the object it looks at, picking up drops around it, and the settings window. These
 * tests reuse CameraTestBase's setup. Their Dispose first closes the window through its X button,
 * hides the console, clears the avatar's danger flags and returns to mouse input, then runs the
 * base cleanup. The last test changes the shared config file, so it copies the file first and
 * restores and reloads it in a finally block.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Valheim_Build_Camera;
using Xunit;

namespace PluginTests
{
    public class CameraUiTests : CameraTestBase
    {
        /// <summary>
        /// Hint is null when the HUD has no child named BuildCamHintFrame, so Assert.Null(Hint)
        /// means no hint is shown; SingleOrDefault throws if there are two.
        /// </summary>
        private static Text Hint => Hud.instance.transform.Cast<Transform>().SingleOrDefault(t => t.name == "BuildCamHintFrame")?.GetComponentInChildren<Text>();
        private static GameObject Hovered => Avatar.GetHoverObject();

        /// <summary>Puts the camera low, looking along +z, and runs a frame.</summary>
        private static void LookFrom(Vector3 position)
        {
            View.position = position;
            GameHost.Frames(1);
        }

        private static void ReadSettingsBack()
        {
            // After reloading the file, the non-public static getValues of the type
            // Valheim_Build_Camera.values is invoked by reflection; it runs after the file is
            // restored.
            ModSettings.configFile.Reload();
            AccessTools.Method(typeof(ModSettings).Assembly.GetType("Valheim_Build_Camera.values"), "getValues").Invoke(null, null);
        }

        private static void OpenSettings()
        {
            // RightShift + Backspace is the Switch_Settings hotkey written in the settings file.
            Input.Tap(KeyCode.RightShift, KeyCode.Backspace);
            GameHost.Frames(1);
            Assert.True(BuildCameraUi.windowConfigs.isOpen);
        }

        private static void Click(string button)
        {
            GUI.Set(button, true);
            GameHost.Frames(1);
        }

        public override void Dispose()
        {
            // The window is closed through X, which discards unsaved changes (see
            // CloseForgetsWhatSaveAndCloseKeeps), before the base Dispose turns build mode off.
            if (BuildCameraUi.windowConfigs.isOpen) Click("X");
            Console.instance.m_visible = false;
            Avatar.m_sensed = Avatar.m_targeted = false;
            ZInput.GamepadActive = false;
            base.Dispose();
        }

        [Fact]
        public void CameraInteractsWithWhatItLooksAt()
        {
            CameraOn();
            // The bush stands 3 units ahead of the camera and is hovered; moved to z 3 it is 7
            // units away and no longer hovered, so the hover reach lies between 3 and 7 units.
            GameObject bush = Spawn("Pickable_Raspberry", new Vector3(10f, 0f, -1f));
            LookFrom(new Vector3(10f, 0.4f, -4f));
            Assert.Same(bush, Hovered);
            // Use picks it: its renderers are hidden and a raspberry reaches the inventory.
            ZInput.Tap("Use");
            GameHost.Frames(1);
            Assert.False(bush.GetComponentInChildren<Renderer>().enabled);
            Assert.Contains("$item_raspberry", Avatar.GetInventory().GetAllItems().Select(i => i.m_shared.m_name));

            bush.transform.position = new Vector3(10f, 0f, 3f);
            LookFrom(new Vector3(10f, 0.4f, -4f));
            Assert.Null(Hovered);
        }

        [Fact]
        public void ChestsAreNotHoverTargets()
        {
            CameraOn();
            // A chest at the same spot as the bush is not hovered.
            Spawn("piece_chest_wood", new Vector3(10f, 0f, -1f));
            LookFrom(new Vector3(10f, 0.4f, -4f));
            Assert.Null(Hovered);
        }

        [Fact]
        public void CameraPicksUpItemsAroundIt()
        {
            CameraOn();
            // Measured from the camera at (10, 1, 20), the wood, carrot and piece drops are each
            // about 2.2 units away and the blueberries about 20.
            ItemDrop wood = ItemDrop.DropItem(GameHost.Item("Wood"), 5, new Vector3(12f, 0f, 20f), Quaternion.identity);
            ItemDrop carrot = ItemDrop.DropItem(GameHost.Item("Carrot"), 2, new Vector3(8f, 0f, 20f), Quaternion.identity);
            // The carrot's ZDO belongs to session 2, so CanPickup is false at first; the two
            // frames leave time for ownership to be requested and handed over on the drop's next
            // Update.
            carrot.GetComponent<ZNetView>().GetZDO().SetOwner(2);
            ItemDrop piece = ItemDrop.DropItem(GameHost.Item("Raspberry"), 1, new Vector3(10f, 0f, 22f), Quaternion.identity);
            // Adding a Piece makes IsPiece true, and this drop stays even though it is in reach.
            piece.gameObject.AddComponent<Piece>();
            ItemDrop far = ItemDrop.DropItem(GameHost.Item("Blueberries"), 1, new Vector3(10f, 0f, 40f), Quaternion.identity);
            LookFrom(new Vector3(10f, 1f, 20f));
            Assert.False(wood);
            Assert.True(carrot);
            GameHost.Frames(2);
            Assert.False(carrot);
            Assert.True(piece && far);
            // Hammer and hoe hold the first slots, then come wood and carrot in the order they
            // were picked up.
            Assert.Equal(new[] { "$item_hammer", "$item_hoe", "$item_wood", "$item_carrot" }, Avatar.GetInventory().GetAllItems().Select(i => i.m_shared.m_name));
            Object.DestroyImmediate(piece.gameObject);
            Object.DestroyImmediate(far.gameObject);
        }

        [Fact]
        public void FullInventoryLeavesTheItem()
        {
            CameraOn();
            // Slots 2 to 31 get 50 wood each, so with the hammer and hoe no slot is free; the test
            // expects no open wood stack either, so the single wood stays on the ground.
            for (int slot = 2; slot < 32; slot++) Avatar.GetInventory().AddItem(GameHost.Item("Wood", 50));
            ItemDrop wood = ItemDrop.DropItem(GameHost.Item("Wood"), 1, new Vector3(10f, 0f, 20f), Quaternion.identity);
            LookFrom(new Vector3(10f, 1f, 20f));
            Assert.True(wood);
            Object.DestroyImmediate(wood.gameObject);
        }

        [Fact]
        public void HintNamesTheKeysAndWarns()
        {
            Workbench(new Vector3(0f, 0f, 5f));
            // With no tool in hand there is no hint, even though a bench is near.
            Assert.Null(Hint);
            HoldTools("Hammer");
            Assert.Equal("Press 'B' to <color=#00D700>enable</color> Build-Camera or 'RightShift + Backspace' for settings.", Hint.text);
            PressSwitch();
            GameHost.Frames(1);
            Assert.StartsWith("Press 'B' to <color=#E65100>disable</color>", Hint.text);
            // With a gamepad active and PlayStation glyphs, the key text becomes 'L1 + L2'.
            ZInput.GamepadActive = true;
            ZInput.CurrentGlyph = Valheim.SettingsGui.GamepadGlyphs.PlayStation;
            GameHost.Frames(1);
            Assert.StartsWith("Press 'L1 + L2' to", Hint.text);

            // The open large map hides the hint, and putting the tool away hides it after two
            // frames.
            Minimap.instance.m_largeMapOpen = true;
            GameHost.Frames(1);
            Assert.Null(Hint);
            Minimap.instance.m_largeMapOpen = false;
            Avatar.HideHandItems();
            GameHost.Frames(2);
            Assert.Null(Hint);
        }

        [Fact]
        public void HintWarnsOutOfRangeAndOfDanger()
        {
            // At 150 units the bench is out of range, so the hint shows the Text_Warn_Out_Of_Range
            // text; once the avatar is sensed and targeted, the danger warning replaces it.
            Workbench(new Vector3(0f, 0f, 150f));
            HoldTools("Hammer");
            Assert.Equal("<color=#9F9F00>No workbench nearby</color>", Hint.text);
            Avatar.m_sensed = Avatar.m_targeted = true;
            GameHost.Frames(1);
            Assert.Equal("<color=#FFFF00><b>Be careful, danger nearby!</b></color>", Hint.text);
        }

        [Fact]
        public void SettingsWindowPausesAndHoldsTheGame()
        {
            CameraOn();
            // Opening the window turns build mode off, pauses the game and shows the menu.
            OpenSettings();
            Assert.False(BuildMode.isInBuildMode());
            Assert.True(Game.IsPaused());
            Assert.True(Menu.IsVisible());
            ZInput.Hold("Forward");
            // A tap is not reported as pressed while the window is open, and five frames of
            // Forward leave the avatar at the origin.
            ZInput.Tap("JoyUse");
            Assert.False(ZInput.GetButtonDown("JoyUse"));
            GameHost.Frames(5);
            Assert.Equal(Vector3.zero, Avatar.transform.position);
            Assert.Null(Hint);

            // Values set through the window's controls take effect after one frame, before any
            // save, and RESET puts back 100, true and the default danger text.
            GUI.Set("Station Build Range:", 30f);
            GUI.Set("Enable Extra Light on Camera", false);
            GUI.Set("Danger:", "Wolves!");
            GameHost.Frames(1);
            Assert.Equal((30f, false, "Wolves!"), (ModSettings.getCfg.floatRangeBuildWorkbench, ModSettings.getCfg.boolBuildLight, ModSettings.txtUI.txtWarnDangerNearby));
            Click("RESET");
            Assert.Equal((100f, true, "Be careful, danger nearby!"), (ModSettings.getCfg.floatRangeBuildWorkbench, ModSettings.getCfg.boolBuildLight, ModSettings.txtUI.txtWarnDangerNearby));

            // Escape closes the window and unpauses, and the speed multiplier still holds the
            // file's 2.
            Input.Tap(KeyCode.Escape);
            GameHost.Frames(1);
            Assert.False(BuildCameraUi.windowConfigs.isOpen);
            Assert.False(Game.IsPaused());
            Assert.Equal(2f, ModSettings.getCfg.floatCamSpeedMultiplier);
            OpenSettings();
            // Showing the console closes the window.
            Console.instance.m_visible = true;
            GameHost.Frames(1);
            Assert.False(BuildCameraUi.windowConfigs.isOpen);
        }

        [Fact]
        public void CloseForgetsWhatSaveAndCloseKeeps()
        {
            // The file is copied first and restored and re-read in finally, so later tests see the
            // original settings even if an assert fails.
            string file = File.ReadAllText(CameraConfig);
            CraftingStation bench = Workbench(new Vector3(0f, 0f, 5f)).GetComponent<CraftingStation>();
            try
            {
                OpenSettings();
                GUI.Set("Station Build Range:", 120f);
                GameHost.Frames(1);
                // X drops the unsaved 120, and the range stays at 100.
                Click("X");
                Assert.Equal(100f, ModSettings.getCfg.floatRangeBuildWorkbench);

                OpenSettings();
                GUI.Set("Station Build Range:", 120f);
                GameHost.Frames(1);
                // SAVE & CLOSE writes 120 to the file and applies it to the bench that was already
                // spawned.
                Click("SAVE & CLOSE");
                Assert.False(BuildCameraUi.windowConfigs.isOpen);
                Assert.Contains("Build_Range_Workbench = 120\n", File.ReadAllText(CameraConfig));
                Assert.Equal(120f, bench.m_rangeBuild);
            }
            finally
            {
                File.WriteAllText(CameraConfig, file);
                ReadSettingsBack();
            }
        }
    }
}
