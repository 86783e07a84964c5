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
        /// <summary>
        /// ZDO bool key that marks a drop as a serving; IsServing reads it so a drop counts as a
        /// serving even when its object name lacks the "TroughServing_" prefix.
        /// </summary>
        internal const string Marker = "selvero_trough_serving";

        /// <summary>
        /// Static field, so every read passes null as the target. It is read on every
        /// DisableAttraction and GetServings call, not cached, so drops spawned later are included.
        /// </summary>
        private static readonly FieldInfo Instances = AccessTools.Field(typeof(ItemDrop), "s_instances");
        /// <summary>
        /// MemberwiseClone is protected, hence the reflective call. The copy is shallow:
        /// reference-type members of SharedData stay shared with every other item of the same type.
        /// </summary>
        private static readonly MethodInfo CloneShared = AccessTools.Method(typeof(object), "MemberwiseClone");
        /// <summary>
        /// Records drops that already had the one-time work done. The weak keys do not keep a drop
        /// alive, so entries go away with their drops.
        /// </summary>
        private static readonly ConditionalWeakTable<ItemDrop, object> Protected = new ConditionalWeakTable<ItemDrop, object>();

        internal static void ApplyLocalProtection(ItemDrop item)
        {
            // Unity's bool conversion also treats destroyed objects as false, not only null.
            if (!item) return;
            // Disable the original drop's own attraction, auto-stack, and physics response.
            item.m_autoPickup = false;

            // The steps below run at most once per drop. Running them again would clone SharedData
            // a second time, which is wasted work but harmless.
            if (Protected.TryGetValue(item, out _)) return;
            // Nothing is recorded on this path, so a drop whose item data is not ready yet is
            // tried again on the next call.
            if (item.m_itemData == null || item.m_itemData.m_shared == null) return;

            // Clone the shared data so turning off auto-stack only affects this serving.
            item.m_itemData.m_shared = (ItemDrop.ItemData.SharedData)CloneShared.Invoke(item.m_itemData.m_shared, null);
            item.m_itemData.m_shared.m_autoStack = false;

            // The true argument includes inactive children, so parts that are switched on later
            // are already hidden.
            foreach (Renderer renderer in item.GetComponentsInChildren<Renderer>(true)) renderer.enabled = false;
            foreach (ParticleSystem particle in item.GetComponentsInChildren<ParticleSystem>(true)) particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            foreach (Light light in item.GetComponentsInChildren<Light>(true)) light.enabled = false;
            Rigidbody body = item.GetComponent<Rigidbody>();
            // Clears leftover motion and freezes the body, so the serving neither falls nor can be
            // pushed.
            if (body)
            {
                body.linearVelocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
                body.useGravity = false;
                body.constraints = RigidbodyConstraints.FreezeAll;
            }
            // Added only after every step succeeds. An early return above leaves the drop
            // unrecorded so it is tried again.
            Protected.Add(item, new object());
        }

        /// <summary>
        /// A serving is recognised in two ways: a name prefix, which works without a network view,
        /// or the ZDO marker. A destroyed or null drop is never a serving.
        /// </summary>
        internal static bool IsServing(ItemDrop item)
        {
            if (!item) return false;
            if (item.gameObject.name.StartsWith("TroughServing_")) return true;
            ZNetView view = item.GetComponent<ZNetView>();
            // The view is checked before GetZDO, so a drop without a live ZDO counts as a
            // non-serving instead of failing.
            return view && view.IsValid() && view.GetZDO().GetBool(Marker, false);
        }

        /// <summary>
        /// Sweeps every live ItemDrop on each call, so its cost grows with the number of drops
        /// loaded. Pickup and stacking rely on it running before the game scans nearby drops.
        /// </summary>
        internal static void DisableAttraction()
        {
            if (!(Instances.GetValue(null) is List<ItemDrop> instances)) return;
            foreach (ItemDrop item in instances)
            {
                if (IsServing(item)) ApplyLocalProtection(item);
            }
        }

        /// <summary>
        /// Lazy: the instance list is read only when enumeration starts. If drops are created or
        /// destroyed during the loop, List enumeration throws.
        /// </summary>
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
        /// Runs on every SlowUpdate of every drop and applies protection again to servings. This
        /// keeps m_autoPickup off for servings that skipped a sweep.
        /// </summary>
        static void Prefix(ItemDrop __instance) { if (TroughServingProtection.IsServing(__instance)) TroughServingProtection.ApplyLocalProtection(__instance); }
    }


    [HarmonyPatch(typeof(ItemDrop), "AutoStackItems")]
    static class PreventServingStackMerge
    {
        /// <summary>
        /// The sweep runs whether or not this drop is a serving. Returning false skips the original
        /// AutoStackItems only for servings, so they neither pull in nor merge with nearby stacks.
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
        /// <summary>
        /// Has to run before the original method so the scan sees m_autoPickup already off.
        /// </summary>
        static void Prefix() { TroughServingProtection.DisableAttraction(); }
    }

    /// <summary>
    /// Only this three-argument overload is patched. __0 is the first argument, the picked-up
    /// object.
    /// </summary>
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.Pickup), new Type[] { typeof(GameObject), typeof(bool), typeof(bool) })]
    static class NoPlayerServingPickup
    {
        static bool Prefix(Humanoid __instance, GameObject __0, ref bool __result)
        {
            // Non-player humanoids, missing objects and objects without a serving ItemDrop go
            // through the original method unchanged.
            if (!__instance.IsPlayer() || !__0 || !TroughServingProtection.IsServing(__0.GetComponent<ItemDrop>())) return true;
            // A player's pickup attempt returns false, as a failed pickup, and the original never
            // runs.
            __result = false;
            return false;
        }
    }

    [HarmonyPatch(typeof(ItemDrop), "Pickup", new Type[] { typeof(Humanoid) })]
    static class NoManualServingPickup
    {
        // A null picker and any non-player are allowed, so only players are refused.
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
        // GetComponentInParent also matches hits on child pieces of a trough. Non-trough pieces
        // and null hits pass through.
        static bool Prefix(WearNTear __instance, HitData hit)
        {
            if (!__instance || hit == null || !__instance.GetComponentInParent<TroughFeeder>()) return true;
            Character attacker = hit.GetAttacker();
            // A null attacker, such as environmental damage, and any attacker without Tameable
            // still deal damage. Returning false drops the hit completely.
            return !attacker || !attacker.GetComponent<Tameable>();
        }
    }

    internal static class TroughTranslations
    {
        /// <summary>
        /// Every language block uses the same key set. A key added to one block should be added to
        /// all five.
        /// </summary>
        internal static void Register()
        {
            CustomLocalization localization = LocalizationManager.Instance.GetLocalization();

            // English
            localization.AddTranslation("English", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "Large Feeding Trough" },
                { "selvero_trough_description",      "A long trough for feeding tamed and tameable animals. Only suitable animal food can be stored here." },
                { "selvero_trough_compact_name",     "Medium Feeding Trough" },
                { "selvero_trough_compact_description", "A shorter feeding trough for smaller pens. Holds six stacks of suitable animal food." },
                { "selvero_trough_small_name",       "Small Feeding Trough" },
                { "selvero_trough_small_description", "A low feeding trough for chickens and other small tameable animals. Holds six stacks." },
{ "selvero_trough_curved_name",       "Large Curved Feeding Trough" },
                { "selvero_trough_curved_description", "A gently curved feeding trough for round pens. Holds six stacks." },
                { "selvero_trough_curved_compact_name", "Medium Curved Feeding Trough" },
                { "selvero_trough_curved_compact_description", "A smaller curved feeding trough for compact round pens. Holds six stacks." },
                { "selvero_trough_curved_tiny_name",  "Small Curved Feeding Trough" },
                { "selvero_trough_curved_tiny_description", "A very small, low curved feeding trough for small animals and tight pens. Holds six stacks." },
                { "selvero_trough_corner_name",       "Large Corner Feeding Trough" },
                { "selvero_trough_corner_description", "An L-shaped feeding trough made for enclosure corners. Holds six stacks." },
                { "selvero_trough_corner_compact_name", "Medium Corner Feeding Trough" },
                { "selvero_trough_corner_compact_description", "A compact L-shaped feeding trough for smaller enclosure corners. Holds six stacks." },
                { "selvero_trough_corner_tiny_name",  "Small Corner Feeding Trough" },
                { "selvero_trough_corner_tiny_description", "A very small, low corner feeding trough for small animals. Holds six stacks." },
                { "selvero_chicken_bowl_name",       "Chicken Feeding Bowl" },
                { "selvero_chicken_bowl_description", "A small, low round feeding bowl made for chickens. Holds six stacks." },
                { "selvero_trough_food_only",        "Only food eaten by tameable animals can be placed in this trough." },
            });

            // German
            localization.AddTranslation("German", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "Großer Futtertrog" },
                { "selvero_trough_description",      "Ein langer Futtertrog für gezähmte und zähmbare Tiere. Hier kann nur geeignetes Tierfutter gelagert werden." },
                { "selvero_trough_compact_name",     "Mittlerer Futtertrog" },
                { "selvero_trough_compact_description", "Ein kürzerer Futtertrog für kleinere Gehege. Er bietet sechs Plätze für geeignetes Tierfutter." },
                { "selvero_trough_small_name",       "Kleiner Futtertrog" },
                { "selvero_trough_small_description", "Ein niedriger Futtertrog für Hühner und andere kleine zähmbare Tiere. Er bietet sechs Plätze." },
{ "selvero_trough_curved_name",       "Großer gebogener Futtertrog" },
                { "selvero_trough_curved_description", "Ein sanft gebogener Futtertrog für runde Gehege. Er bietet sechs Plätze." },
                { "selvero_trough_curved_compact_name", "Mittlerer gebogener Futtertrog" },
                { "selvero_trough_curved_compact_description", "Ein kleinerer gebogener Futtertrog für kompakte runde Gehege. Er bietet sechs Plätze." },
                { "selvero_trough_curved_tiny_name",  "Kleiner gebogener Futtertrog" },
                { "selvero_trough_curved_tiny_description", "Ein sehr kleiner, niedriger gebogener Futtertrog für Kleintiere und enge Gehege. Er bietet sechs Plätze." },
                { "selvero_trough_corner_name",       "Großer Eck-Futtertrog" },
                { "selvero_trough_corner_description", "Ein L-förmiger Futtertrog für Gehegeecken. Er bietet sechs Plätze." },
                { "selvero_trough_corner_compact_name", "Mittlerer Eck-Futtertrog" },
                { "selvero_trough_corner_compact_description", "Ein kompakter L-förmiger Futtertrog für kleinere Gehegeecken. Er bietet sechs Plätze." },
                { "selvero_trough_corner_tiny_name",  "Kleiner Eck-Futtertrog" },
                { "selvero_trough_corner_tiny_description", "Ein sehr kleiner, niedriger Eck-Futtertrog für Kleintiere. Er bietet sechs Plätze." },
                { "selvero_chicken_bowl_name",       "Hühner-Futterschale" },
                { "selvero_chicken_bowl_description", "Eine kleine, niedrige und runde Futterschale für Hühner. Sie bietet sechs Plätze." },
                { "selvero_trough_food_only",        "In diesen Trog kann nur Futter gelegt werden, das von zähmbaren Tieren gefressen wird." },
            });

            // Russian
            localization.AddTranslation("Russian", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "Большая кормушка" },
                { "selvero_trough_description",      "Длинная кормушка для приручённых и приручаемых животных. Сюда можно класть только подходящий для них корм." },
                { "selvero_trough_compact_name",     "Средняя кормушка" },
                { "selvero_trough_compact_description", "Укороченная кормушка для небольших загонов. Вмещает шесть стопок подходящего корма." },
                { "selvero_trough_small_name",       "Малая кормушка" },
                { "selvero_trough_small_description", "Низкая кормушка для кур и других небольших приручаемых животных. Вмещает шесть стопок." },
{ "selvero_trough_curved_name",       "Большая изогнутая кормушка" },
                { "selvero_trough_curved_description", "Плавно изогнутая кормушка для круглых загонов. Вмещает шесть стопок." },
                { "selvero_trough_curved_compact_name", "Средняя изогнутая кормушка" },
                { "selvero_trough_curved_compact_description", "Уменьшенная изогнутая кормушка для небольших круглых загонов. Вмещает шесть стопок." },
                { "selvero_trough_curved_tiny_name",  "Малая изогнутая кормушка" },
                { "selvero_trough_curved_tiny_description", "Очень маленькая низкая изогнутая кормушка для мелких животных и тесных загонов. Вмещает шесть стопок." },
                { "selvero_trough_corner_name",       "Большая угловая кормушка" },
                { "selvero_trough_corner_description", "Г-образная кормушка для углов загона. Вмещает шесть стопок." },
                { "selvero_trough_corner_compact_name", "Средняя угловая кормушка" },
                { "selvero_trough_corner_compact_description", "Компактная Г-образная кормушка для небольших углов загона. Вмещает шесть стопок." },
                { "selvero_trough_corner_tiny_name",  "Малая угловая кормушка" },
                { "selvero_trough_corner_tiny_description", "Очень маленькая низкая угловая кормушка для мелких животных. Вмещает шесть стопок." },
                { "selvero_chicken_bowl_name",       "Кормушка для кур" },
                { "selvero_chicken_bowl_description", "Маленькая низкая круглая кормушка для кур. Вмещает шесть стопок." },
                { "selvero_trough_food_only",        "В эту кормушку можно класть только корм, который едят приручаемые животные." },
            });

            // Ukrainian
            localization.AddTranslation("Ukrainian", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "Велика годівниця" },
                { "selvero_trough_description",      "Довга годівниця для приручених тварин і тварин, яких можна приручити. Сюди можна класти лише придатний для них корм." },
                { "selvero_trough_compact_name",     "Середня годівниця" },
                { "selvero_trough_compact_description", "Коротша годівниця для невеликих загонів. Вміщує шість стосів придатного корму." },
                { "selvero_trough_small_name",       "Мала годівниця" },
                { "selvero_trough_small_description", "Низька годівниця для курей та інших малих приручуваних тварин. Вміщує шість стосів." },
{ "selvero_trough_curved_name",       "Велика вигнута годівниця" },
                { "selvero_trough_curved_description", "Плавно вигнута годівниця для круглих загонів. Вміщує шість стосів." },
                { "selvero_trough_curved_compact_name", "Середня вигнута годівниця" },
                { "selvero_trough_curved_compact_description", "Зменшена вигнута годівниця для невеликих круглих загонів. Вміщує шість стосів." },
                { "selvero_trough_curved_tiny_name",  "Мала вигнута годівниця" },
                { "selvero_trough_curved_tiny_description", "Дуже мала низька вигнута годівниця для дрібних тварин і тісних загонів. Вміщує шість стосів." },
                { "selvero_trough_corner_name",       "Велика кутова годівниця" },
                { "selvero_trough_corner_description", "Г-подібна годівниця для кутів загону. Вміщує шість стосів." },
                { "selvero_trough_corner_compact_name", "Середня кутова годівниця" },
                { "selvero_trough_corner_compact_description", "Компактна Г-подібна годівниця для невеликих кутів загону. Вміщує шість стосів." },
                { "selvero_trough_corner_tiny_name",  "Мала кутова годівниця" },
                { "selvero_trough_corner_tiny_description", "Дуже мала низька кутова годівниця для дрібних тварин. Вміщує шість стосів." },
                { "selvero_chicken_bowl_name",       "Годівниця для курей" },
                { "selvero_chicken_bowl_description", "Мала низька кругла годівниця для курей. Вміщує шість стосів." },
                { "selvero_trough_food_only",        "У цю годівницю можна класти лише корм, який їдять тварини, яких можна приручити." },
            });

            // Japanese
            localization.AddTranslation("Japanese", new Dictionary<string, string>
            {
                { "selvero_trough_name",             "大型飼い葉桶" },
                { "selvero_trough_description",      "飼いならした動物や、これから飼いならす動物に餌を与えるための長い飼い葉桶。飼いならせる動物が食べる餌だけを入れられます。" },
                { "selvero_trough_compact_name",     "中型飼い葉桶" },
                { "selvero_trough_compact_description", "小さな囲い向けの短い飼い葉桶。適した動物の餌を6枠収納できます。" },
                { "selvero_trough_small_name",       "小型飼い葉桶" },
                { "selvero_trough_small_description", "ニワトリなどの小さな飼いならせる動物向けの低い飼い葉桶。6枠収納できます。" },
{ "selvero_trough_curved_name",       "大型の湾曲した飼い葉桶" },
                { "selvero_trough_curved_description", "丸い囲い向けの緩やかに湾曲した飼い葉桶。6枠収納できます。" },
                { "selvero_trough_curved_compact_name", "中型の湾曲した飼い葉桶" },
                { "selvero_trough_curved_compact_description", "小さな丸い囲い向けの小型の湾曲した飼い葉桶。6枠収納できます。" },
                { "selvero_trough_curved_tiny_name",  "小型の湾曲した飼い葉桶" },
                { "selvero_trough_curved_tiny_description", "小動物や狭い囲い向けの、とても小さく低い湾曲した飼い葉桶。6枠収納できます。" },
                { "selvero_trough_corner_name",       "大型コーナー飼い葉桶" },
                { "selvero_trough_corner_description", "囲いの角に置けるL字型の飼い葉桶。6枠収納できます。" },
                { "selvero_trough_corner_compact_name", "中型コーナー飼い葉桶" },
                { "selvero_trough_corner_compact_description", "小さな囲いの角向けの小型L字飼い葉桶。6枠収納できます。" },
                { "selvero_trough_corner_tiny_name",  "小型コーナー飼い葉桶" },
                { "selvero_trough_corner_tiny_description", "小動物向けのとても小さく低いコーナー飼い葉桶。6枠収納できます。" },
                { "selvero_chicken_bowl_name",       "ニワトリ用の餌皿" },
                { "selvero_chicken_bowl_description", "ニワトリ向けの小さく低い丸形の餌皿。6枠収納できます。" },
                { "selvero_trough_food_only",        "この桶には、飼いならせる動物が食べる餌だけを入れられます。" },
            });
        }
    }

    /// <summary>
    /// One entry per trough shape: ten in all, each with its own name and description pair in
    /// TroughTranslations.
    /// </summary>
    internal enum TroughVariant
    {
        Standard,
        Compact,
        Small,
        Curved,
        CurvedCompact,
        CurvedTiny,
        Corner,
        CornerCompact,
        CornerTiny,
        ChickenBowl
    }
}
