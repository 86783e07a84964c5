/*
 * Adds ten buildable feeding-trough pieces to the hammer once vanilla prefabs exist; each is a
 * clone of the wooden chest whose own renderers and colliders are switched off and replaced by a
 * model from an embedded AssetBundle. Awake registers translations, applies every Harmony patch in
 * the assembly and subscribes RegisterTrough, which calls RegisterTroughPiece once per variant.
 * RegisterTroughPiece loads the model through AssetBundleTroughModel, then sets colliders, a
 * one-row container and a TroughFeeder before handing the piece to Jotunn. AssetBundleTroughModel
 * keeps the bundle and prefab in static fields, so all variants share one load. Two Harmony
 * prefixes redirect one earlier prefab hash to the current standard trough's hash.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace AnimalFeedingTrough
{
    /// <summary>
    /// Jotunn checks connecting peers: both sides must run this mod, and the major and minor parts
    /// of PluginVersion must match.
    /// </summary>
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    public sealed class AnimalFeedingTroughPlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "selvero.animalfeedingtrough";
        public const string PluginName = "Animal Feeding Trough";
        public const string PluginVersion = "1.0.5";
        /// <summary>
        /// PrefabName's stable hash is also the target that both hash patches below write in place
        /// of the earlier hash.
        /// </summary>
        internal const string PrefabName = "selvero_FeedingTrough";
        internal const string CompactPrefabName = "selvero_FeedingTroughCompact";
        internal const string SmallPrefabName = "selvero_FeedingTroughSmall";
        internal const string CurvedPrefabName = "selvero_FeedingTroughCurved";
        internal const string CurvedCompactPrefabName = "selvero_FeedingTroughCurvedCompact";
        internal const string CurvedTinyPrefabName = "selvero_FeedingTroughCurvedTiny";
        internal const string CornerPrefabName = "selvero_FeedingTroughCorner";
        internal const string ChickenBowlPrefabName = "selvero_ChickenFeedingBowl";
        internal const string CornerCompactPrefabName = "selvero_FeedingTroughCornerCompact";
        internal const string CornerTinyPrefabName = "selvero_FeedingTroughCornerTiny";

        private void Awake()
        {
            TroughTranslations.Register();
            // PatchAll applies every [HarmonyPatch] class in this assembly, including the two hash
            // prefixes in this file.
            new Harmony(PluginGuid).PatchAll(typeof(AnimalFeedingTroughPlugin).Assembly);
            // Registration waits for this event because each piece clones the vanilla
            // piece_chest_wood prefab, which has to exist first.
            PrefabManager.OnVanillaPrefabsAvailable += RegisterTrough;
        }

        private void OnDestroy()
        {
            // Unpatching by GUID removes only the patches made under this plugin's ID;
            // unsubscribing also covers the case where the event never fired.
            new Harmony(PluginGuid).UnpatchAll(PluginGuid);
            PrefabManager.OnVanillaPrefabsAvailable -= RegisterTrough;
        }

        private void RegisterTrough()
        {
            // Unsubscribing first means the registrations run at most once per subscription, even
            // if the event is raised again.
            PrefabManager.OnVanillaPrefabsAvailable -= RegisterTrough;
            // One try covers all ten calls, so a throw stops the variants after it, while those
            // already added stay registered; the error is only logged.
            try
            {
                // Every variant gets six storage slots; only the wood and bronze nail costs
                // differ, from 20 wood and 4 nails here down to 6 wood and 2 nails for the chicken
                // bowl.
                RegisterTroughPiece(PrefabName, "$selvero_trough_name",
                    "$selvero_trough_description", TroughVariant.Standard, 6,
                    new RequirementConfig("Wood", 20), new RequirementConfig("BronzeNails", 4));
                RegisterTroughPiece(CompactPrefabName, "$selvero_trough_compact_name",
                    "$selvero_trough_compact_description", TroughVariant.Compact, 6,
                    new RequirementConfig("Wood", 14), new RequirementConfig("BronzeNails", 3));
                RegisterTroughPiece(SmallPrefabName, "$selvero_trough_small_name",
                    "$selvero_trough_small_description", TroughVariant.Small, 6,
                    new RequirementConfig("Wood", 8), new RequirementConfig("BronzeNails", 2));
                RegisterTroughPiece(CurvedPrefabName, "$selvero_trough_curved_name",
                    "$selvero_trough_curved_description", TroughVariant.Curved, 6,
                    new RequirementConfig("Wood", 18), new RequirementConfig("BronzeNails", 4));
                RegisterTroughPiece(CurvedCompactPrefabName, "$selvero_trough_curved_compact_name",
                    "$selvero_trough_curved_compact_description", TroughVariant.CurvedCompact, 6,
                    new RequirementConfig("Wood", 12), new RequirementConfig("BronzeNails", 3));
                RegisterTroughPiece(CurvedTinyPrefabName, "$selvero_trough_curved_tiny_name",
                    "$selvero_trough_curved_tiny_description", TroughVariant.CurvedTiny, 6,
                    new RequirementConfig("Wood", 8), new RequirementConfig("BronzeNails", 2));
                RegisterTroughPiece(CornerPrefabName, "$selvero_trough_corner_name",
                    "$selvero_trough_corner_description", TroughVariant.Corner, 6,
                    new RequirementConfig("Wood", 18), new RequirementConfig("BronzeNails", 4));
                RegisterTroughPiece(CornerCompactPrefabName, "$selvero_trough_corner_compact_name",
                    "$selvero_trough_corner_compact_description", TroughVariant.CornerCompact, 6,
                    new RequirementConfig("Wood", 12), new RequirementConfig("BronzeNails", 3));
                RegisterTroughPiece(CornerTinyPrefabName, "$selvero_trough_corner_tiny_name",
                    "$selvero_trough_corner_tiny_description", TroughVariant.CornerTiny, 6,
                    new RequirementConfig("Wood", 8), new RequirementConfig("BronzeNails", 2));
                RegisterTroughPiece(ChickenBowlPrefabName, "$selvero_chicken_bowl_name",
                    "$selvero_chicken_bowl_description", TroughVariant.ChickenBowl, 6,
                    new RequirementConfig("Wood", 6), new RequirementConfig("BronzeNails", 2));
                Logger.LogInfo("Registered ten networked animal feeding trough variants with six storage slots each.");
            }
            catch (Exception exception)
            {
                Logger.LogError("Could not register feeding troughs: " + exception);
            }
        }

        /// <summary>
        /// Builds one hammer piece from the wooden chest clone, and it throws instead of returning
        /// a partial piece when the material or model cannot be found.
        /// </summary>
        private static void RegisterTroughPiece(string prefabName, string nameToken,
            string descriptionToken, TroughVariant variant, int storageSlots,
            params RequirementConfig[] requirements)
        {
            PieceConfig pieceConfig = new PieceConfig();
            pieceConfig.Name = nameToken; pieceConfig.Description = descriptionToken;
            pieceConfig.PieceTable = "_HammerPieceTable"; pieceConfig.Category = "Furniture";
            pieceConfig.CraftingStation = "piece_workbench"; pieceConfig.Icon = TroughVariantIcons.Create(variant);
            pieceConfig.Requirements = requirements;
            // Jotunn clones piece_chest_wood under the new name, so the piece keeps the chest's
            // components, which the code below looks up without null checks.
            CustomPiece customPiece = new CustomPiece(prefabName, "piece_chest_wood", pieceConfig);
            GameObject prefab = customPiece.PiecePrefab; prefab.name = prefabName;
            // The search includes inactive children; if no renderer or no shared material is
            // found, the throw is caught by RegisterTrough.
            Renderer reference = prefab.GetComponentInChildren<Renderer>(true);
            Material material = reference ? reference.sharedMaterial : null;
            if (!material) throw new InvalidOperationException("No Valheim piece material was available.");
            // The chest's renderers and colliders are disabled before the model is added, so this
            // pass never reaches the model's own renderers; swapping the order would hide the
            // trough.
            foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer>(true)) renderer.enabled = false;
            foreach (Collider collider in prefab.GetComponentsInChildren<Collider>(true))
                collider.enabled = false;
            // An existing BoxCollider, just disabled above, is reused and re-enabled; only if the
            // clone has none is one added.
            AssetBundleTroughModel.Instantiate(prefab.transform, variant); BoxCollider boxCollider = prefab.GetComponent<BoxCollider>(); if (!boxCollider) boxCollider = prefab.AddComponent<BoxCollider>();
            // Corner variants get two boxes forming an L; for Corner, span 3.5 and arm 1.15 give
            // the first box x from -2.9 to 0.6 at z 0, and the second box z from -0.6 to 2.9 at x
            // 0.
            if (variant == TroughVariant.Corner || variant == TroughVariant.CornerCompact || variant == TroughVariant.CornerTiny) {
                float span = variant == TroughVariant.Corner ? 3.5f : variant == TroughVariant.CornerCompact ? 2.55f : 1.85f;
                float arm = variant == TroughVariant.Corner ? 1.15f : variant == TroughVariant.CornerCompact ? .82f : .58f;
                float height = variant == TroughVariant.Corner ? 1f : variant == TroughVariant.CornerCompact ? .85f : .68f;
                float depth = variant == TroughVariant.Corner ? 1.34f : variant == TroughVariant.CornerCompact ? 1.05f : .8f;
                boxCollider.center = new Vector3(-arm, .5f, 0f);
                boxCollider.size = new Vector3(span, height, depth);
                BoxCollider other = prefab.AddComponent<BoxCollider>();
                other.center = new Vector3(0f, .5f, arm);
                other.size = new Vector3(depth, height, span);
                other.enabled = true;
            } else { boxCollider.center = TroughVariantGeometry.ColliderCenter(variant);
                boxCollider.size = TroughVariantGeometry.ColliderSize(variant); } boxCollider.enabled = true;
            // A width of storageSlots and a height of 1 make a single row, which is six slots for
            // every variant.
            Container container = prefab.GetComponent<Container>(); container.m_name = nameToken;
            container.m_width = storageSlots; container.m_height = 1;
            // Public privacy removes the chest's access restriction, so any player can open the
            // trough.
            container.m_privacy = Container.PrivacySetting.Public;
            // The chest's name and description on Piece are replaced with the trough tokens, so
            // build menu text matches the container.
            Piece piece = prefab.GetComponent<Piece>(); piece.m_name = nameToken;
            piece.m_description = descriptionToken;
            // A TroughFeeder already on the clone is reused, so the prefab never carries two of
            // them.
            TroughFeeder feeder = prefab.GetComponent<TroughFeeder>();
            if (!feeder) feeder = prefab.AddComponent<TroughFeeder>();
            // AddPiece comes last so Jotunn registers a prefab that is already fully configured.
            feeder.SetVariant(variant); PieceManager.Instance.AddPiece(customPiece);
        }
    }

    /// <summary>
    /// Runs before CreateObject so a ZDO still holding the earlier hash is respawned as the current
    /// standard trough instead of an unknown prefab.
    /// </summary>
    [HarmonyPatch(typeof(ZNetScene), "CreateObject")]
    internal static class TroughPrefabHashMigration
    {
        internal const int PreviousPrefabHash = 160077371;

        private static void Prefix(ZDO zdo)
        {
            // Null ZDOs are skipped, and only this one hash is rewritten; any other prefab passes
            // through unchanged.
            if (zdo != null && zdo.GetPrefab() == PreviousPrefabHash)
                zdo.SetPrefab(AnimalFeedingTroughPlugin.PrefabName.GetStableHashCode());
        }
    }

    /// <summary>
    /// Hash lookups made outside CreateObject are redirected the same way, from the same previous
    /// hash.
    /// </summary>
    [HarmonyPatch(typeof(ZNetScene), nameof(ZNetScene.GetPrefab), new Type[] { typeof(int) })]
    internal static class TroughPrefabHashLookup
    {
        // Taking the hash by ref lets the prefix change the argument before the original GetPrefab
        // uses it.
        private static void Prefix(ref int hash)
        {
            if (hash == TroughPrefabHashMigration.PreviousPrefabHash)
                hash = AnimalFeedingTroughPlugin.PrefabName.GetStableHashCode();
        }
    }

    /// <summary>
    /// Creates the trough model from a prefab in an AssetBundle embedded in the plugin assembly,
    /// with the bundle and prefab loaded once and cached for every variant.
    /// </summary>
    internal static class AssetBundleTroughModel
    {
        private const string BundleResource = "animalfeedingtrough_v4";
        private const string PrefabAsset = "Assets/AnimalFeedingTrough/FeedingTroughV4.prefab";
        private static AssetBundle _bundle;
        private static GameObject _prefab;

        internal static GameObject Instantiate(Transform parent, TroughVariant variant)
        {
            // The bundle is loaded lazily on the first call; later calls reuse the cached _bundle.
            if (!_bundle)
            {
                Assembly assembly = typeof(AnimalFeedingTroughPlugin).Assembly;
                using (Stream stream = assembly.GetManifestResourceStream(BundleResource))
                {
                    if (stream == null) throw new InvalidOperationException("The embedded feeding trough AssetBundle resource is missing.");
                    using (MemoryStream memory = new MemoryStream())
                    {
                        // The resource stream is copied into a byte array because
                        // AssetBundle.LoadFromMemory takes bytes, not a stream.
                        stream.CopyTo(memory);
                        _bundle = AssetBundle.LoadFromMemory(memory.ToArray());
                    }
                }
            }
            // If LoadFromMemory fails, _bundle stays null, so the next call tries the load again
            // before throwing.
            if (!_bundle) throw new InvalidOperationException("The embedded feeding trough AssetBundle could not be loaded.");
            if (!_prefab) _prefab = _bundle.LoadAsset<GameObject>(PrefabAsset);
            if (!_prefab) throw new InvalidOperationException("The feeding trough prefab is missing from the AssetBundle.");
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // piece root, not its world pose.
            GameObject model = UnityEngine.Object.Instantiate(_prefab, parent, false); model.name = TroughModelV3.RootName;
            // The loop walks every transform under the parent, including the parent itself and the
            // hidden chest children, and shortens anything whose name ends in " foot".
            TroughVariantGeometry.Apply(model, variant); foreach (Transform child in parent.GetComponentsInChildren<Transform>(true)) {
                // For the chicken bowl the loop breaks on its first element, so no feet are
                // changed.
                if (variant == TroughVariant.ChickenBowl) break;
                if (child.name.EndsWith(" foot", StringComparison.Ordinal)) {
                    // Each foot's local y is set to 0.16 and its y scale to 0.36, whatever values
                    // TroughVariantGeometry.Apply left there.
                    Vector3 position = child.localPosition; position.y = .16f; child.localPosition = position;
                    Vector3 scale = child.localScale; scale.y = .36f; child.localScale = scale; } }
            return model;
        }
    }
}
