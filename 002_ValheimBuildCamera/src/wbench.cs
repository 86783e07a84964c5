using System.Diagnostics.CodeAnalysis;
using Splatform;
using UnityEngine;
using UnityEngine.UI;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace Valheim_Build_Camera {
/// <summary>
/// Harmony prefixes that apply the configured workbench build range to crafting stations.
/// </summary>
[HarmonyPatch]
public class wbench
{

	// radius of workbench is raised to the configured value when:
	//  - game loads a workbench
	//  - player places a new workbench
	[HarmonyPrefix]
	[HarmonyPatch(typeof (CraftingStation), "Start")]
	public static void setRangeWorkbench_(ref CraftingStation __instance, ref float ___m_rangeBuild)
	{
		// set new workbench range higher
		if (___m_rangeBuild < ModSettings.getCfg.floatRangeBuildWorkbench)
		{
			// On Start the range is only raised, so a station whose base range is already above
			// the setting keeps it.
			___m_rangeBuild = ModSettings.getCfg.floatRangeBuildWorkbench;
		}
		return;
	}

	/// <summary>
	/// Before every range query the value is raised to the setting, as on Start, so a station
	/// whose range is already larger keeps it.
	/// </summary>
	[HarmonyPrefix]
	[HarmonyPatch(typeof (CraftingStation), "GetStationBuildRange")]
	public static void setRangeWorkbench(ref CraftingStation __instance)
	{
		// range raised to the configured value by the same rule as on Start
		setRangeWorkbench_(ref __instance, ref __instance.m_rangeBuild);
		return;
	}

} // wbench 
} 
// Vallheim_Build_Camera
