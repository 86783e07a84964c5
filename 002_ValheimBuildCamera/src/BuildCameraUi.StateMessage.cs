/*
 * Shows short on-screen notices when the build camera turns on or off, or when the player is
 * attacked, using the texts stored in ModSettings.txtUI.
 */
using System.Diagnostics.CodeAnalysis;
using Splatform;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine.UI;
using System.Security.Cryptography;

namespace Valheim_Build_Camera
{ 
public partial class BuildCameraUi
{
	public class stateMessage
	{
		/// <summary>
		/// Needs a local player, and shows the message in the center of the screen.
		/// </summary>
		public static void disableBuildCam() => Player.m_localPlayer.Message(MessageHud.MessageType.Center, ModSettings.txtUI.txtIsDisabled, 0, null);
		
		public static void enableBuildCam() => Player.m_localPlayer.Message(MessageHud.MessageType.Center, ModSettings.txtUI.txtIsEnabled, 0, null);
		
		/// <summary>
		/// Uses MessageHud directly rather than the player, and wraps the text in red rich-text
		/// tags.
		/// </summary>
		public static void warnAttack() => MessageHud.instance.ShowMessage(MessageHud.MessageType.TopLeft, $"<color=red>"+ModSettings.txtUI.txtWarnBeingAttacked+"</color>");
		
	} // stateMessage
} // BuildCameraUi 
} // Valheim_Build_Camera
