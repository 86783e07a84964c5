/*
 * Restricts feeding-trough containers to food that tameable creatures eat. A
 * Container.GetInventory postfix records each inventory of a container with a TroughFeeder in a
 * weak table. Prefixes on Inventory's bool-returning AddItem and CanAddItem overloads ask Accept,
 * which makes the original return false for non-food headed into a recorded inventory. While
 * Inventory.Load runs, a per-thread counter turns the filter off.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using Jotunn.Managers;
using UnityEngine;

namespace AnimalFeedingTrough
{
    // Allow only food that tameable creatures eat inside feeding troughs.
    // Other containers are unaffected.
    internal static class TroughFoodRules
    {
        // Weak keys keep the table from holding inventories alive.
        internal static readonly ConditionalWeakTable<Inventory, Container> Troughs = new ConditionalWeakTable<Inventory, Container>();
        /// <summary>
        /// Shared item names of everything a tameable prefab's MonsterAI consumes; filled only by
        /// IsFood.
        /// </summary>
        private static readonly HashSet<string> Foods = new HashSet<string>(StringComparer.Ordinal);
        private static float _nextRefresh;
        /// <summary>
        /// Limits the rejection notice to one per 1.5 seconds.
        /// </summary>
        private static float _nextMessage;
        /// <summary>
        /// Number of Inventory.Load calls running on this thread; Accept passes every item while it
        /// is above zero.
        /// </summary>
        [ThreadStatic]
        internal static int Loading;

        internal static bool IsFood(ItemDrop.ItemData item)
        {
            if (item == null || item.m_shared == null) return false;
            // Rebuilds at most every 10 seconds, so a rebuild at 12 s holds until 22 s. It also
            // rebuilds on every call while the set is empty, so calls made before ZNetScene exists
            // keep retrying.
            if (Time.time >= _nextRefresh || Foods.Count == 0) {
                _nextRefresh = Time.time + 10f;
                Foods.Clear();
                if (ZNetScene.instance) {
                    foreach (var prefab in ZNetScene.instance.m_prefabs) {
                        if (!prefab || !prefab.GetComponent<Tameable>()) continue;
                        var ai = prefab.GetComponent<MonsterAI>();
                        if (!ai || ai.m_consumeItems == null) continue;
                        foreach (var feed in ai.m_consumeItems)
                            if (feed && feed.m_itemData != null && feed.m_itemData.m_shared != null) Foods.Add(feed.m_itemData.m_shared.m_name);
                    }
                }
            }
            return Foods.Contains(item.m_shared.m_name);
        }

        /// <summary>
        /// Returns true, letting the insertion go ahead, while loading, for unrecorded inventories,
        /// for a destroyed owning container and for food.
        /// </summary>
        internal static bool Accept(Inventory inventory, ItemDrop.ItemData item, bool notify)
        {
            Container container;
            if (Loading > 0 || !Troughs.TryGetValue(inventory, out container) || !container || IsFood(item)) return true;
            if (notify && Player.m_localPlayer && Time.time >= _nextMessage) {
                _nextMessage = Time.time + 1.5f;
                Player.m_localPlayer.Message(MessageHud.MessageType.Center, LocalizationManager.Instance.TryTranslate("$selvero_trough_food_only"));
            }
            return false;
        }
    }

    [HarmonyPatch(typeof(Container), nameof(Container.GetInventory))]
    internal static class RegisterTroughInventory
    {
        /// <summary>
        /// Records a trough's inventory the first time anything asks for it; TryGetValue comes
        /// first because ConditionalWeakTable.Add throws on an existing key.
        /// </summary>
        private static void Postfix(Container __instance, Inventory __result)
        {
            if (__result == null || !__instance.GetComponent<TroughFeeder>()) return;
            Container owner;
            if (!TroughFoodRules.Troughs.TryGetValue(__result, out owner))
                TroughFoodRules.Troughs.Add(__result, __instance);
        }
    }

    // Patch every add or preflight method on Inventory that takes an item first.
    [HarmonyPatch]
    internal static class FilterTroughInsertion
    {
        /// <summary>
        /// Selects by name, return type and first parameter, so every matching overload, public or
        /// not, is patched.
        /// </summary>
        static IEnumerable<MethodBase> TargetMethods()
        {
            foreach (var method in typeof(Inventory).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                var parameters = method.GetParameters();
                if ((method.Name == "AddItem" || method.Name == "CanAddItem") && method.ReturnType == typeof(bool) && parameters.Length > 0 && parameters[0].ParameterType == typeof(ItemDrop.ItemData)) yield return method;
            }
        }

        private static bool Prefix(Inventory __instance, ItemDrop.ItemData __0, MethodBase __originalMethod, ref bool __result)
        {
            // Only AddItem shows the notice; CanAddItem answers silently.
            bool propose = __originalMethod.Name == "AddItem";
            if (TroughFoodRules.Accept(__instance, __0, propose)) return true;
            // Returning false skips the original, so the caller sees false.
            __result = false;
            return false;
        }
    }

    // Load saved inventories without filtering their contents.
    [HarmonyPatch]
    internal static class PreserveSavedTroughContents
    {
        static IEnumerable<MethodBase> TargetMethods()
        {
            foreach (var method in typeof(Inventory).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (method.Name == "Load") yield return method;
        }

        private static void Prefix() { TroughFoodRules.Loading++; }

        // Never change any original exception/result while releasing the guard.
        private static Exception Finalizer(Exception __exception)
        {
            // Runs even when Load throws, so the counter is always released; returning the
            // exception rethrows it unchanged.
            TroughFoodRules.Loading--;
            return __exception;
        }
    }
}
