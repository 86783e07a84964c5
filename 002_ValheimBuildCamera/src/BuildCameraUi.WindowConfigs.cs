using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Splatform;
using System;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine.UI;
namespace Valheim_Build_Camera
{
public partial class BuildCameraUi
{
    /// <summary>
    /// IMGUI settings window. Opening it pauses the game, and closing it by any path re-applies the
    /// workbench range to live stations.
    /// </summary>
    public class windowConfigs : MonoBehaviour
	{
        public static bool isOpen;

		const float winWidth = 650;
		const float winHeight = 675;
		static Rect windowRect;
		const int windowID = 9999;

		// == TOOLBOX ==
		public static void toggleMenu()
		{
			// Toggle the visibility state of the in-game edit menu
			isOpen = !isOpen;

			// If the menu is opening, initialize UI position and pause the game
			if (isOpen == true)
			{
				// Horizontally centred. Vertically, dividing by 2.4 places the window above
				// centre; at 1080p the top is 1080/2.4 - 337.5 = 112.5.
				windowRect = new Rect(Screen.width / 2f - winWidth/2, Screen.height / 2.4f - winHeight/2, winWidth, winHeight);
				if (BuildMode.isInBuildMode())
				{
					// Build mode is switched off before the game is paused, so the free camera is
					// not left active beneath the menu.
					BuildMode.disableBuildMode(true);
				} 	
				Game.Pause();
			}
			else
			{
				// Unpause comes first so that game state resumes even when no local player exists.
				Game.Unpause();
				// Close the menu — avoid running game logic if player is null (prevents NRE on closing)
				if (Player.m_localPlayer != null)
				{
						// Get all crafting stations
						FieldInfo fieldInfo = typeof(CraftingStation).GetField("m_allStations", BindingFlags.Static | BindingFlags.NonPublic);
						// m_allStations is a private static list, so reflection is used and null
						// is passed as the target.
						// Cast to List<CraftingStation> and iterate
						List<CraftingStation> allStations = fieldInfo.GetValue(null) as List<CraftingStation>; // null: static field
						if (allStations != null)
						{
							foreach (var station in allStations)
							{
								// This only raises m_rangeBuild and never lowers it, so reducing
								// the slider does not shrink stations that are already loaded.
								if (station.m_rangeBuild < ModSettings.getCfg.floatRangeBuildWorkbench)
								{
									station.m_rangeBuild = ModSettings.getCfg.floatRangeBuildWorkbench;
								}
								// Update build range (expand build range)
								Traverse.Create(station).Field("m_buildRange").SetValue(ModSettings.getCfg.floatRangeBuildWorkbench);
							}
						}
						// UpdateBuild
						if (Hud.instance != null)
						{
							// The private Hud.UpdateBuild is invoked so the build HUD reflects the
							// new ranges straight away, without waiting for the game's next
							// refresh.
							MethodInfo dynMethod = typeof(Hud).GetMethod("UpdateBuild", BindingFlags.NonPublic | BindingFlags.Instance);
							if (dynMethod != null)
							{
								dynMethod.Invoke(Hud.instance, new object[] { Player.m_localPlayer, true });
							}
						}
				}
			}// if open
		} // toggleMenu

        /// <summary>
        /// Escape or an open console closes the window without saving. The config is reloaded from
        /// file and values re-read, so unsaved slider edits are discarded.
        /// </summary>
        void OnGUI()
		{
			if (!isOpen) return;
				
			// Close menu when pressing Escape
			if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape 
				|| Console.IsVisible())
			{
				// The Escape event is consumed so that the game's own pause menu does not also
				// react to it.
				Event.current.Use(); // prevent ESC from affecting other systems
				ModSettings.configFile.Reload();
				values.getValues();
				toggleMenu();
				return;
			}
			// Save original GUI colors
			Color originalBg = GUI.backgroundColor;
			Color originalCt = GUI.contentColor;

			GUI.backgroundColor = new Color(0.1f, 0.1f, 0.1f, 1f);
			GUI.contentColor = Color.white;

			// Unlock cursor for menu interaction
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;

			// Create the window
			windowRect = GUI.Window(windowID, windowRect, new GUI.WindowFunction(setComponents), "<color=yellow>"+kernal.Labels.lblHeader+"</color>");

			// Keep the window focused (so it doesn't sink behind others)
			GUI.FocusWindow(windowID);

			// Restore original GUI colors
			GUI.backgroundColor = originalBg;
			GUI.contentColor = originalCt;
		} // OnGUI


		/// <summary>
		/// Window contents. The skin font sizes are shared global state, so they are saved first
		/// and restored on both branches; the close branch restores them inside its own block.
		/// </summary>
		void setComponents(int id)
		{
			int originalTFSLabel = GUI.skin.label.fontSize;
			int originalTFSToggle = GUI.skin.toggle.fontSize;
			int originalTFSTextField = GUI.skin.textField.fontSize;
			GUI.skin.label.fontSize = 11;
			GUI.skin.toggle.fontSize = 11;
			GUI.skin.textField.fontSize = 11;

			// Close button
			if (GUI.Button(new Rect(winWidth - 25, 1, 20, 18), "X"))
			{
				ModSettings.configFile.Reload();
				values.getValues();
				toggleMenu(); // close window
				GUI.skin.label.fontSize = originalTFSLabel;
				GUI.skin.toggle.fontSize = originalTFSToggle;
				GUI.skin.textField.fontSize = originalTFSTextField;
			}
			else
			{
				// Divide whole window into two columns
				GUILayout.BeginHorizontal();

				// Column 1
				GUILayout.BeginVertical(GUILayout.Width(300));

				// Start GroundBuilder Options
				GUILayout.Label("<color=yellow><b>"+kernal.Labels.lblGeneral+"</b></color>", new GUIStyle(GUI.skin.label) { richText = true });
				GUILayout.Space(5);

				// Start Range Building System
				// Input-field for Range of Building System
				GUILayout.Label($"{kernal.Labels.lblRangeChar} {ModSettings.getCfg.floatRangeBuildAvatar:F1} (Default: 8.0)");
				ModSettings.getCfg.floatRangeBuildAvatar = GUILayout.HorizontalSlider(ModSettings.getCfg.floatRangeBuildAvatar, kernal.Ranges.MinRanges.RangeBuildChar, kernal.Ranges.MaxRanges.RangeBuildChar);
				GUILayout.Space(10);
				// Input-field for Range of Workbench
				GUILayout.Label($"{kernal.Labels.lblRangeBench} {ModSettings.getCfg.floatRangeBuildWorkbench:F1} (Default: 20.0)");
				ModSettings.getCfg.floatRangeBuildWorkbench = GUILayout.HorizontalSlider(ModSettings.getCfg.floatRangeBuildWorkbench, kernal.Ranges.MinRanges.RangeBuildBench, kernal.Ranges.MaxRanges.RangeBuildBench);
				GUILayout.Space(10);
				// CB build resource from container within base
				ModSettings.getCfg.boolResourceToPlayer = GUILayout.Toggle(ModSettings.getCfg.boolResourceToPlayer, " "+kernal.Labels.cbxResToPlayer);
				GUILayout.Space(20);

				// Start Cameracontrols
				GUILayout.Label("<color=yellow><b>"+kernal.Labels.lblCamControl+"</b></color>", new GUIStyle(GUI.skin.label) { richText = true });
				GUILayout.Space(5);

				// Input-field for dive of camera while building
				GUILayout.Label($"{kernal.Labels.lblCamDive} {(-ModSettings.getCfg.floatMaxGroundDive):+0.0;-0.0;0.0}"); // Inverted minus float
				ModSettings.getCfg.floatMaxGroundDive = -GUILayout.HorizontalSlider(-ModSettings.getCfg.floatMaxGroundDive, kernal.Ranges.MinRanges.RangeDive, kernal.Ranges.MaxRanges.RangeDive); // Inverted minus float
				GUILayout.Space(10);

				// Input-field for multiplier of maximum zoomed distance during building
				GUILayout.Label($"{kernal.Labels.lblCamRangeMulti} {ModSettings.getCfg.floatCamRangeMultier:F1}x");
				ModSettings.getCfg.floatCamRangeMultier = GUILayout.HorizontalSlider(ModSettings.getCfg.floatCamRangeMultier, kernal.Ranges.MinRanges.RangeCamMulti, kernal.Ranges.MaxRanges.RangeCamMulti);
				GUILayout.Space(10);

				// Input-field for multiplier of speed of camera movement
				GUILayout.Label($"{kernal.Labels.lblCamSpeedMulti} {ModSettings.getCfg.floatCamSpeedMultiplier:F1}x");
				ModSettings.getCfg.floatCamSpeedMultiplier = GUILayout.HorizontalSlider(ModSettings.getCfg.floatCamSpeedMultiplier, kernal.Ranges.MinRanges.SpeedCamMulti, kernal.Ranges.MaxRanges.SpeedCamMulti);
				
				GUILayout.EndVertical();
				// End column 1

				// Column2
				GUILayout.Space(25);
				GUILayout.BeginVertical(GUILayout.Width(300));

				// Start Light Control
				GUILayout.Label("<color=yellow><b>"+kernal.Labels.lblCamLight+"</b></color>", new GUIStyle(GUI.skin.label) { richText = true });
				GUILayout.Space(5);

				ModSettings.getCfg.boolBuildLight = GUILayout.Toggle(ModSettings.getCfg.boolBuildLight, " "+kernal.Labels.cbxBuildLight);
				GUILayout.Space(5);
				// Input-field for FOV of light during building
				GUILayout.Label($"{kernal.Labels.lblFOVLight} {ModSettings.getCfg.floatBuildLightFOV:F0}°");
				ModSettings.getCfg.floatBuildLightFOV = GUILayout.HorizontalSlider(ModSettings.getCfg.floatBuildLightFOV, kernal.Ranges.MinRanges.FOVLight, kernal.Ranges.MaxRanges.FOVLight);
				GUILayout.Space(10);

				// Input-field for Range distance of light during building
				GUILayout.Label($"{kernal.Labels.lblDistLight} {ModSettings.getCfg.floatBuildLightRange:F1}");
				ModSettings.getCfg.floatBuildLightRange = GUILayout.HorizontalSlider(ModSettings.getCfg.floatBuildLightRange, kernal.Ranges.MinRanges.RangeLight, kernal.Ranges.MaxRanges.RangeLight);
				GUILayout.Space(10);

				// Input-field for light intensity during building
				GUILayout.Label($"{kernal.Labels.lblIntenseLight}  {ModSettings.getCfg.floatBuildLightIntensity:F1}");
				ModSettings.getCfg.floatBuildLightIntensity = GUILayout.HorizontalSlider(ModSettings.getCfg.floatBuildLightIntensity, kernal.Ranges.MinRanges.IntensityLight, kernal.Ranges.MaxRanges.IntensityLight);
				GUILayout.Space(20);

				// Start fog control (demist system)
				GUILayout.Label("<color=yellow><b>"+kernal.Labels.lblDemist+"</b></color>", new GUIStyle(GUI.skin.label) { richText = true });
				GUILayout.Space(5);

				ModSettings.getCfg.boolBuildDemist = GUILayout.Toggle(ModSettings.getCfg.boolBuildDemist, " "+kernal.Labels.cbxDemist);
				GUILayout.Space(5);

                // Input-field for range distance of demist during building
				GUILayout.Label($"{kernal.Labels.lblRangeDemist} {ModSettings.getCfg.floatBuildDemistRange:F1}");
				ModSettings.getCfg.floatBuildDemistRange = GUILayout.HorizontalSlider(ModSettings.getCfg.floatBuildDemistRange, kernal.Ranges.MinRanges.RangeDemist, kernal.Ranges.MaxRanges.RangeDemist);
				GUILayout.EndVertical();
				// End column 2

				// Divide whole window into two columns
				GUILayout.EndHorizontal();

				// Start Camera Interactions
				GUILayout.Space(15);
				GUILayout.Label("<color=yellow><b>"+kernal.Labels.lblPickUp+"</b></color>", new GUIStyle(GUI.skin.label) { richText = true });
				GUILayout.Space(5);
				GUILayout.BeginHorizontal();

				// Column 1
				GUILayout.BeginVertical(GUILayout.Width(300));

				// TB se optional pick up with camera
				ModSettings.getCfg.boolCamInteractEnable = GUILayout.Toggle(ModSettings.getCfg.boolCamInteractEnable, " "+kernal.Labels.cbxInteract);
				GUILayout.Space(4);

				// TB for distance when playing optional pick up with camera
				GUILayout.Label($"{kernal.Labels.lblDistPickUp} {ModSettings.getCfg.floatCamInteractDistance:F1} (Default: 5.0)");
				ModSettings.getCfg.floatCamInteractDistance = GUILayout.HorizontalSlider(ModSettings.getCfg.floatCamInteractDistance, kernal.Ranges.MinRanges.RangeInteract, kernal.Ranges.MaxRanges.RangeInteract);
				GUILayout.EndVertical();
				// End column1

				// Start column 2
				GUILayout.Space(25);
				GUILayout.BeginVertical(GUILayout.Width(300));

				// TB se automatic pick up around camera
				ModSettings.getCfg.boolCamAutoPickupEnable = GUILayout.Toggle(ModSettings.getCfg.boolCamAutoPickupEnable, " "+kernal.Labels.cbxAutoPickUp);
				GUILayout.Space(4);

				// TB for radious when playing automatic pick up around camera
				GUILayout.Label($"{kernal.Labels.lblRadiusAutoPick} {ModSettings.getCfg.floatCamAutoPickupRadius:F1} (Default: 2.0)");
				ModSettings.getCfg.floatCamAutoPickupRadius = GUILayout.HorizontalSlider(ModSettings.getCfg.floatCamAutoPickupRadius, kernal.Ranges.MinRanges.RangeAutoPick, kernal.Ranges.MaxRanges.RangeAutoPick);
				GUILayout.EndVertical();
				// End column 2

				// Divide whole window into two columns
				GUILayout.EndHorizontal();

                // Start Message Texting
				GUILayout.Space(15);
				GUILayout.Label("<color=yellow><b>"+kernal.Labels.lblTextSet+"</b></color>");
				GUILayout.Space(5);
				GUILayout.BeginHorizontal();

				// Column 1
				GUILayout.BeginVertical(GUILayout.Width(300));

				// Start Callout Texting
				GUILayout.BeginHorizontal();
				GUILayout.Label(kernal.Labels.lblAttacked+" ",GUILayout.Width(80));
				// The warning texts are edited in place and used directly by the hint and by the
				// messages.
				ModSettings.txtUI.txtWarnBeingAttacked = GUILayout.TextField(ModSettings.txtUI.txtWarnBeingAttacked,GUILayout.Width(210));
				GUILayout.EndHorizontal();
				GUILayout.Space(5);
				GUILayout.BeginHorizontal();
				GUILayout.Label(kernal.Labels.lblDanger+" ",GUILayout.Width(80));
				ModSettings.txtUI.txtWarnDangerNearby = GUILayout.TextField(ModSettings.txtUI.txtWarnDangerNearby,GUILayout.Width(210));
				GUILayout.EndHorizontal();
				GUILayout.Space(5);
				GUILayout.BeginHorizontal();
				GUILayout.Label(kernal.Labels.lblBenchRange+" ",GUILayout.Width(80));
				ModSettings.txtUI.txtWarnOutOfRange = GUILayout.TextField(ModSettings.txtUI.txtWarnOutOfRange,GUILayout.Width(210));
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				// End Column 1

				// Start Column 2
				GUILayout.Space(25);
				GUILayout.BeginVertical(GUILayout.Width(300));
				GUILayout.BeginHorizontal();
				GUILayout.Label(kernal.Labels.lblCamOff+" ",GUILayout.Width(60));
				ModSettings.txtUI.txtIsDisabled = GUILayout.TextField(ModSettings.txtUI.txtIsDisabled,GUILayout.Width(230));
				GUILayout.EndHorizontal();
				GUILayout.Space(5);
				GUILayout.BeginHorizontal();
				GUILayout.Label(kernal.Labels.lblCamOn+" ",GUILayout.Width(60));
				ModSettings.txtUI.txtIsEnabled = GUILayout.TextField(ModSettings.txtUI.txtIsEnabled,GUILayout.Width(230));
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				// End Column 2

				// Divide whole window into two columns
				GUILayout.EndHorizontal();

				// Start Save Button
				GUILayout.Space(10);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();

				// Button to Reset all values
				if (GUILayout.Button("<color=#AAAA00><b>"+kernal.Labels.btnReset+"</b></color>", new GUIStyle(GUI.skin.button) { richText = true, fontStyle = FontStyle.Bold },
					GUILayout.Width(180), GUILayout.Height(30)))
				{
					// Reset changes values only. The window stays open, and the reset values are
					// saved only if Save is pressed.
					values.resetValues();
				}
				GUILayout.Space(40);
				// Button to save all values
				if (GUILayout.Button("<color=green><b>"+kernal.Labels.btnSave+"</b></color>", new GUIStyle(GUI.skin.button) { richText = true, fontStyle = FontStyle.Bold },
					GUILayout.Width(180), GUILayout.Height(30)))
				{
					// Save order: values are copied into config entries, read back, and written to
					// disk. Toggling afterwards reapplies the workbench ranges to live stations.
					values.setValue();
					values.getValues();
					ModSettings.configFile.Save();
					toggleMenu(); // close window
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				// reset defaults
				GUI.skin.label.fontSize = originalTFSLabel;
				GUI.skin.toggle.fontSize = originalTFSToggle;
				GUI.skin.textField.fontSize = originalTFSTextField;
			} // if not pressed close button
		} // setComponents
	} // class windowConfigs
} // BuildCameraUi
} // Valheim_Build_Camera
