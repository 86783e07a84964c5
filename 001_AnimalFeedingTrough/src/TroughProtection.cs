/*
 * Keeps trough servings inert and out of players' reach; these are item drops named with a
 * TroughServing_ prefix or flagged in their ZDO under Marker. ApplyLocalProtection clears
 * auto-pickup on each call. Once per drop, it also gives the drop a private copy of its shared
 * data with auto-stack off, hides its renderers, particles and lights, and freezes its rigidbody.
 * Patches apply this in ItemDrop.SlowUpdate and across all drops before AutoStackItems and
 * Player.AutoPickup, and refuse player pickups and stacking of servings. Damage from tameable
 * attackers to pieces under a TroughFeeder is ignored.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jotunn.Utils;
using UnityEngine;

namespace AnimalFeedingTrough
{
    // Make any ItemDrop that acts as a feed serving unpickupable, unstackable and inert.
    internal static class TroughServingProtection
    {
        internal const string Marker = "selvero_trough_serving";

        /// <summary>
        /// Private static list of live ItemDrops, read with a null target.
        /// </summary>
        private static readonly FieldInfo Instances = AccessTools.Field(typeof(ItemDrop), "s_instances");
        /// <summary>
        /// MemberwiseClone is protected, so it is called by reflection; the copy is shallow, so
        /// reference fields stay shared with the original.
        /// </summary>
        private static readonly MethodInfo CloneShared = AccessTools.Method(typeof(object), "MemberwiseClone");
        /// <summary>
        /// Drops that already got the one-time protection; weak keys let destroyed drops be
        /// collected.
        /// </summary>
        private static readonly ConditionalWeakTable<ItemDrop, object> Protected = new ConditionalWeakTable<ItemDrop, object>();

        internal static void ApplyLocalProtection(ItemDrop item)
        {
            if (!item) return;
            // Disable the original drop's own attraction, auto-stack, and physics response.
            item.m_autoPickup = false;

            // Auto-pickup is cleared on every call, the rest only once per drop, so the shared
            // data is cloned a single time.
            if (Protected.TryGetValue(item, out _)) return;
            if (item.m_itemData == null || item.m_itemData.m_shared == null) return;

            // Clone the shared data so turning off auto-stack only affects this serving.
            item.m_itemData.m_shared = (ItemDrop.ItemData.SharedData)CloneShared.Invoke(item.m_itemData.m_shared, null);
            item.m_itemData.m_shared.m_autoStack = false;

            foreach (Renderer renderer in item.GetComponentsInChildren<Renderer>(true)) renderer.enabled = false;
            foreach (ParticleSystem particle in item.GetComponentsInChildren<ParticleSystem>(true)) particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            foreach (Light light in item.GetComponentsInChildren<Light>(true)) light.enabled = false;
            Rigidbody body = item.GetComponent<Rigidbody>();
            if (body)
            {
                body.linearVelocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
                body.useGravity = false;
                // Frozen and without gravity, the serving stays where it was placed.
                body.constraints = RigidbodyConstraints.FreezeAll;
            }
            Protected.Add(item, new object());
        }

        /// <summary>
        /// The name check needs no network view; otherwise the drop counts only when its ZNetView
        /// is valid and its ZDO has Marker set to true.
        /// </summary>
        internal static bool IsServing(ItemDrop item)
        {
            if (!item) return false;
            if (item.gameObject.name.StartsWith("TroughServing_")) return true;
            ZNetView view = item.GetComponent<ZNetView>();
            return view && view.IsValid() && view.GetZDO().GetBool(Marker, false);
        }

        internal static void DisableAttraction()
        {
            // Does nothing if the field holds no list.
            if (!(Instances.GetValue(null) is List<ItemDrop> instances)) return;
            foreach (ItemDrop item in instances)
            {
                if (IsServing(item)) ApplyLocalProtection(item);
            }
        }

        internal static IEnumerable<ItemDrop> GetServings()
        {
            // ItemDrop keeps a private all-instances list.
            if (!(Instances.GetValue(null) is List<ItemDrop> instances)) yield break;
            foreach (ItemDrop item in instances) if (IsServing(item)) yield return item;
        }
    }

    [HarmonyPatch(typeof(ItemDrop), "SlowUpdate")]
    static class RestoreServingProtection
    {
        /// <summary>
        /// Reapplied on each SlowUpdate so servings spawned or loaded later are covered.
        /// </summary>
        static void Prefix(ItemDrop __instance) { if (TroughServingProtection.IsServing(__instance)) TroughServingProtection.ApplyLocalProtection(__instance); }
    }


    [HarmonyPatch(typeof(ItemDrop), "AutoStackItems")]
    static class PreventServingStackMerge
    {
        /// <summary>
        /// Protects every serving before any merge, then skips AutoStackItems only when this drop
        /// is itself a serving.
        /// </summary>
        static bool Prefix(ItemDrop __instance)
        {
            TroughServingProtection.DisableAttraction();
            return !TroughServingProtection.IsServing(__instance);
        }
    }

    // Before vanilla Player.AutoPickup scans nearby ItemDrops, disable attraction on every serving.
    [HarmonyPatch(typeof(Player), "AutoPickup")]
    static class NoTroughServingAttraction
    {
        static void Prefix() { TroughServingProtection.DisableAttraction(); }
    }

    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.Pickup), new Type[] { typeof(GameObject), typeof(bool), typeof(bool) })]
    static class NoPlayerServingPickup
    {
        // Only players are refused; other humanoids, and objects without an ItemDrop, go through
        // to the original.
        static bool Prefix(Humanoid __instance, GameObject __0, ref bool __result)
        {
            if (!__instance.IsPlayer() || !__0 || !TroughServingProtection.IsServing(__0.GetComponent<ItemDrop>())) return true;
            __result = false;
            return false;
        }
    }

    [HarmonyPatch(typeof(ItemDrop), "Pickup", new Type[] { typeof(Humanoid) })]
    static class NoManualServingPickup
    {
        static bool Prefix(ItemDrop __instance, Humanoid __0)
        {
            // Only a player's manual pickup request is rejected.
            return !__0 || !__0.IsPlayer() || !TroughServingProtection.IsServing(__instance);
        }
    }

    // Block only damage from tameable attackers on trough pieces and leave every other attacker harming them normally.
    [HarmonyPatch(typeof(WearNTear), nameof(WearNTear.Damage), new Type[] { typeof(HitData) })]
    static class PreventTameableAnimalTroughDamage
    {
        // Applies to WearNTear on a TroughFeeder object or beneath one; returning false drops the
        // whole hit, while hits with no attacker go through.
        static bool Prefix(WearNTear __instance, HitData hit)
        {
            if (!__instance || hit == null || !__instance.GetComponentInParent<TroughFeeder>()) return true;
            Character attacker = hit.GetAttacker();
            return !attacker || !attacker.GetComponent<Tameable>();
        }
    }
}
