// Stand-in for the Jotunn modding library: cloned custom pieces resolved into the game's piece tables
// and prefab registry, translations by language, and the vanilla-prefabs event, which the stand-in
// host raises. Not Jotunn.
using System;
using System.Collections.Generic;
using System.Linq;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { NotEnforced, EveryoneMustHaveMod }
    public enum VersionStrictness { None, Major, Minor, Patch }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
            EnforceModOnClients = enforceModOnClients;
            EnforceSameVersion = enforceSameVersion;
        }
        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }
    }
}

namespace Jotunn.Extensions
{
    // The plug-ins import this namespace and use nothing from it.
    internal static class NamespaceMarker { }
}

namespace Jotunn.Configs
{
    public class RequirementConfig
    {
        public RequirementConfig(string item, int amount) { Item = item; Amount = amount; }
        public string Item { get; set; }
        public int Amount { get; set; }
    }

    public class PieceConfig
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string PieceTable { get; set; }
        public string Category { get; set; }
        public string CraftingStation { get; set; }
        public Sprite Icon { get; set; }
        public RequirementConfig[] Requirements { get; set; } = new RequirementConfig[0];
    }
}

namespace Jotunn.Entities
{
    public class CustomPiece
    {
        /// <summary>Clones the named base prefab; the prefab stays null when the base is missing.</summary>
        public CustomPiece(string name, string baseName, PieceConfig pieceConfig)
        {
            PieceConfig = pieceConfig;
            PiecePrefab = Managers.PrefabManager.Instance.CreateClonedPrefab(name, baseName);
            Piece = PiecePrefab ? PiecePrefab.GetComponent<Piece>() : null;
        }

        public GameObject PiecePrefab { get; }
        public Piece Piece { get; }
        public PieceConfig PieceConfig { get; }
    }

    public class CustomLocalization
    {
        internal readonly Dictionary<string, Dictionary<string, string>> m_translations = new Dictionary<string, Dictionary<string, string>>();

        public void AddTranslation(string language, Dictionary<string, string> translations)
        {
            if (!m_translations.TryGetValue(language, out var table)) m_translations[language] = table = new Dictionary<string, string>();
            foreach (var pair in translations) table[pair.Key] = pair.Value;
        }
    }
}

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        public static PrefabManager Instance { get; } = new PrefabManager();
        public static event Action OnVanillaPrefabsAvailable;
        private GameObject m_container;

        /// <summary>The host's call once the game's vanilla prefabs exist.</summary>
        public static void AnnounceVanillaPrefabs() => OnVanillaPrefabsAvailable?.Invoke();

        /// <summary>Copies a vanilla prefab under an inactive holder, so the copy never wakes.</summary>
        public GameObject CreateClonedPrefab(string name, string baseName)
        {
            GameObject basePrefab = ZNetScene.instance ? ZNetScene.instance.GetPrefab(baseName) : null;
            if (!basePrefab) return null;
            if (!m_container) { m_container = new GameObject("PrefabContainer"); m_container.SetActive(false); }
            GameObject clone = UnityEngine.Object.Instantiate(basePrefab, m_container.transform, false);
            clone.name = name;
            return clone;
        }
    }

    public class PieceManager
    {
        public static PieceManager Instance { get; } = new PieceManager();

        /// <summary>Resolves the piece's config, adds it to its piece table and registers its prefab with ZNetScene.</summary>
        public bool AddPiece(CustomPiece customPiece)
        {
            // This stub applies the config and registers the prefab at once, and it throws when
            // the piece table or an item is missing. Jotunn's own AddPiece keeps the piece and
            // applies it later, once the game's piece tables and items have loaded.
            PieceConfig config = customPiece.PieceConfig;
            Piece piece = customPiece.Piece;
            ZNetScene scene = ZNetScene.instance;
            PieceTable table = scene.m_prefabs.Select(p => p.GetComponent<ItemDrop>()?.m_itemData.m_shared.m_buildPieces)
                .FirstOrDefault(t => t && t.gameObject.name == config.PieceTable);
            if (!table) throw new InvalidOperationException("No piece table named " + config.PieceTable);
            piece.m_category = (Piece.PieceCategory)Enum.Parse(typeof(Piece.PieceCategory), config.Category);
            piece.m_craftingStation = scene.GetPrefab(config.CraftingStation)?.GetComponent<CraftingStation>();
            piece.m_icon = config.Icon;
            piece.m_resources = config.Requirements.Select(r => new Piece.Requirement
            {
                m_resItem = scene.GetPrefab(r.Item)?.GetComponent<ItemDrop>() ?? throw new InvalidOperationException("No item named " + r.Item),
                m_amount = r.Amount
            }).ToArray();
            table.m_pieces.Add(customPiece.PiecePrefab);
            scene.m_prefabs.Add(customPiece.PiecePrefab);
            scene.m_namedPrefabs[customPiece.PiecePrefab.name.GetStableHashCode()] = customPiece.PiecePrefab;
            return true;
        }
    }

    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();
        private readonly CustomLocalization m_localization = new CustomLocalization();

        public CustomLocalization GetLocalization() => m_localization;

        /// <summary>Turns a "$token" into the game's current language, falling back to English, then to the word itself.</summary>
        public string TryTranslate(string word)
        {
            // Only translations added through GetLocalization are searched, so a game token that
            // no plug-in added comes back unchanged, leading $ included. Jotunn's TryTranslate
            // goes through the game's own localization instead.
            string key = word.TrimStart('$');
            foreach (string language in new[] { Localization.instance.GetSelectedLanguage(), "English" })
                if (m_localization.m_translations.TryGetValue(language, out var table) && table.TryGetValue(key, out string text)) return text;
            return word;
        }
    }
}
