using System.Diagnostics.CodeAnalysis;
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
    /// On-screen hint strip above the hotbar. A single GameObject is created on demand and
    /// destroyed whenever the hint should not show.
    /// </summary>
    public class windowHint
	{
		static GameObject wndHint;
		
        public static bool warnEnemiesNearBy { get; set; } = false;
		
        /// <summary>
        /// The hint is suppressed while the settings window or map is open, while the player is
        /// blocked, or while the HUD is missing or hidden. Hud.instance is tested for null before
        /// IsVisible so that the test cannot throw.
        /// </summary>
        static bool hintConditions(Player p)
        {
				if (
                    BuildCameraUi.windowConfigs.isOpen // menu is open
                    || Minimap.IsOpen() // map is open
                    || BuildMode.playerIsBlocked(p) // is in boat
                    || Hud.instance == null
                    || !Hud.instance.IsVisible() // hud is not visible
                    )
					return false;

                return true;
        }

		public class hintBuildCamera
		{
			/// <summary>
			/// Called with the tool state. If any condition fails, the hint object is destroyed and
			/// its field cleared, so the next valid call builds it again.
			/// </summary>
			public static void setBuildCamHint(bool isToolEquipped, Player p)
			{
				// Show hint if tool is equipped
				if (isToolEquipped && hintConditions(p))
				{
					// Create and show the hint UI
					setHint.setComponents();
					// show hint
					if (wndHint != null)
					{
						// Update hint text based on build mode state
						Text txtComponent = wndHint.GetComponentInChildren<Text>();
						if (txtComponent != null)
						{
							txtComponent.text = "Press '";
							// While a gamepad is active the hint names the controller button,
							// otherwise the configured keyboard shortcut.
							if (ZInput.IsGamepadActive()) {
								txtComponent.text += ControllerPatches.stateController.txtButton;
							}
							else
							{
								txtComponent.text += $"{ModSettings.getCfg.ksKeyBuildModeSwitch}";
							}
							// Colour and wording follow BuildMode.isBuildMode: orange "disable" while
							// build mode is on, green "enable" while it is off.
							txtComponent.text += "' to <color=" + (BuildMode.isBuildMode ? "#E65100" : "#00D700") + ">" + (BuildMode.isBuildMode ? "dis" : "en") + "able</color> Build-Camera";
							txtComponent.text += $" or '{ModSettings.getCfg.ksKeyBuildModeSettings}' for settings.";
						}
						// Out of workbench range replaces the whole key hint. This runs outside
						// the null check above, so a hint object with no Text child would throw
						// here.
						if (!BuildMode.isBuildStationInRange(p)) txtComponent.text = "<color=#9F9F00>"+ModSettings.txtUI.txtWarnOutOfRange+"</color>";
						// Checked after the range warning so that danger wins when both apply. It
						// needs the player to be both sensed and targeted.
						if (p.IsSensed() && p.IsTargeted()) txtComponent.text = "<color=#FFFF00><b>"+ModSettings.txtUI.txtWarnDangerNearby+"</b></color>";
					} // if != null	
				} else {
					// Remove it
					if (wndHint != null)
					{
						// Destroy is deferred to the end of the frame, so the field is nulled at
						// once to stop reuse of a dying object.
						UnityEngine.Object.Destroy(wndHint);
						wndHint = null;
					}
				} //if isToolequipped
			} // setBuildCamHint
		} // class hintBuildCamera
			
        class setHint
        {
			public static void setComponents()
			{
				// Builds the hint only once. Later calls keep the existing object and only the
				// text is rewritten.
				if (BuildCameraUi.windowHint.wndHint == null)
				{
					// ===== ROOT COMPONENT =====
					BuildCameraUi.windowHint.wndHint = new GameObject(kernal.AppInfo.objHintFrame);
					// Parent it to the HUD so it is positioned correctly
					BuildCameraUi.windowHint.wndHint.transform.SetParent(Hud.instance.transform, false);

					// Add Image compnent so thatit is shown.
					var bgImage = BuildCameraUi.windowHint.wndHint.AddComponent<Image>();
					bgImage.color = new Color(0f, 0f, 0f, 0.5f); // Semi-transparent black

					// Position: bottom center, slightly above hotkey bar
					RectTransform rtBg = BuildCameraUi.windowHint.wndHint.GetComponent<RectTransform>();
					rtBg.anchorMin = new Vector2(0.5f, 0f);
					rtBg.anchorMax = new Vector2(0.5f, 0f);
					rtBg.pivot     = new Vector2(0.5f, 0.5f);
					// Anchored at the bottom centre, so 287 is a pixel offset upward from the
					// HUD's bottom edge.
					rtBg.anchoredPosition = new Vector2(0f, 287f); // tweak Y to fit your HUD
					rtBg.sizeDelta = new Vector2(510f, 20f);

					// ===== TEXT CHILD =====
					var txtGO = new GameObject(kernal.AppInfo.objHintText);
					txtGO.transform.SetParent(BuildCameraUi.windowHint.wndHint.transform, false);

					var txt = txtGO.AddComponent<Text>();
					txt.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
					txt.fontSize = 12;
					txt.fontStyle  = FontStyle.Bold;
					txt.color = Color.white; // White text
					txt.alignment  = TextAnchor.MiddleCenter;

					var rtTxt = txtGO.GetComponent<RectTransform>();
					rtTxt.anchorMin = Vector2.zero;
					rtTxt.anchorMax = Vector2.one;
					// With anchors spanning 0..1 and a zero size delta, the text fills the 510x20
					// background exactly.
					rtTxt.sizeDelta = Vector2.zero; // let it stretch with parent
				} // == null
			} // setComponents
		} // setHint 

	} // windowHint 
} // BuildCameraUi
} // Valheim_Build_Camera
