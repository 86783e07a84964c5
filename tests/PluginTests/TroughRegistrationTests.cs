/*
 * Inspects the prefabs the trough plug-in registered: their Hammer piece table entries, their
 * piece and container settings, their collider boxes, and the child parts of each rebuilt model.
 * Prefabs are looked up through ZNetScene by name, and the helpers step from a prefab to its
 * AnimalFeedingTroughModelV3 child and pick direct children by name. Later tests call the private
 * registration method by reflection while a prefab is missing, and switch the game's language.
 */
using System;
using System.Linq;
using HarmonyLib;
using Jotunn.Managers;
using StandIn;
using UnityEngine;
using Xunit;

namespace PluginTests
{
    public class TroughRegistrationTests : HostTest
    {
        /// <summary>
        /// Order matters: it is compared with the order of the selvero_ pieces in the hammer table.
        /// </summary>
        private static readonly string[] PrefabNames =
        {
            "selvero_FeedingTrough", "selvero_FeedingTroughCompact", "selvero_FeedingTroughSmall", "selvero_FeedingTroughCurved",
            "selvero_FeedingTroughCurvedCompact", "selvero_FeedingTroughCurvedTiny", "selvero_FeedingTroughCorner",
            "selvero_FeedingTroughCornerCompact", "selvero_FeedingTroughCornerTiny", "selvero_ChickenFeedingBowl"
        };

        internal static GameObject Prefab(string name) => ZNetScene.instance.GetPrefab(name);
        private static Transform Model(string name) => Prefab(name).transform.Cast<Transform>().Single(t => t.name == "AnimalFeedingTroughModelV3");
        /// <summary>
        /// Only direct children of the model count, not deeper descendants.
        /// </summary>
        private static Transform[] Parts(string name, string part) => Model(name).Cast<Transform>().Where(t => t.name == part).ToArray();
        /// <summary>
        /// Only enabled boxes on the prefab root are kept, so colliders on child objects are left
        /// out.
        /// </summary>
        private static BoxCollider[] Boxes(string name) =>
            Prefab(name).GetComponentsInChildren<BoxCollider>(true).Where(c => c.enabled && c.gameObject == Prefab(name)).ToArray();

        [Fact]
        public void AllTenTroughsAreInTheHammerMenu()
        {
            Assert.Contains("[Info   :Animal Feeding Trough] Registered ten networked animal feeding trough variants with six storage slots each.", GameHost.Log);
            PieceTable hammer = ZNetScene.instance.GetPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
            Assert.Equal("_HammerPieceTable", hammer.name);
            // Other pieces are filtered out; the ten troughs must appear in exactly this order.
            Assert.Equal(PrefabNames, hammer.m_pieces.Select(p => p.name).Where(n => n.StartsWith("selvero_")));
            foreach (string name in PrefabNames)
            {
                GameObject prefab = Prefab(name);
                Piece piece = prefab.GetComponent<Piece>();
                Assert.Equal(Piece.PieceCategory.Furniture, piece.m_category);
                Assert.Equal("$piece_workbench", piece.m_craftingStation.m_name);
                Assert.Equal(new[] { "Wood", "BronzeNails" }, piece.m_resources.Select(r => r.m_resItem.name));
                Assert.Equal(64, piece.m_icon.texture.width);
                Container container = prefab.GetComponent<Container>();
                // Each trough is a public 6 by 1 container whose name matches its piece name.
                Assert.Equal((6, 1, Container.PrivacySetting.Public), (container.m_width, container.m_height, container.m_privacy));
                Assert.Equal(container.m_name, piece.m_name);
                Assert.DoesNotContain('$', LocalizationManager.Instance.TryTranslate(piece.m_description));
                // Corner shapes need two boxes, every other shape one.
                Assert.Equal(name.Contains("Corner") ? 2 : 1, Boxes(name).Length);
                // The prefab's own model child is hidden and the rebuilt model is shown instead.
                Assert.False(prefab.transform.Cast<Transform>().Single(t => t.name == "model").GetComponent<Renderer>().enabled);
                Assert.NotEmpty(Parts(name, "VisibleFeed"));
            }
            Piece large = Prefab("selvero_FeedingTrough").GetComponent<Piece>();
            // The large trough costs 20 Wood and 4 BronzeNails, in the same order as the resource
            // names above.
            Assert.Equal(new[] { 20, 4 }, large.m_resources.Select(r => r.m_amount));
            Assert.Equal("Large Feeding Trough", LocalizationManager.Instance.TryTranslate(large.m_name));
            BoxCollider box = Boxes("selvero_FeedingTrough").Single();
            Assert.Equal((new Vector3(0f, 0.5f, 0f), new Vector3(5.24f, 1f, 1.34f)), (box.center, box.size));
            // Of the small trough's front feet, only two stay active.
            Assert.Equal(2, Parts("selvero_FeedingTroughSmall", "Front foot").Count(t => t.gameObject.activeSelf));
            Assert.All(Parts("selvero_FeedingTrough", "Front foot"), foot => Assert.Equal((0.16f, 0.36f), (foot.localPosition.y, foot.localScale.y)));
        }

        [Fact]
        public void CornerTroughsStandOnAnLOfTwoBoxes()
        {
            BoxCollider[] boxes = Boxes("selvero_FeedingTroughCorner");
            // Two 3.5 long boxes form the L, one along x shifted by -1.15 and one along z shifted
            // by +1.15, overlapping at the corner.
            Assert.Equal((new Vector3(-1.15f, 0.5f, 0f), new Vector3(3.5f, 1f, 1.34f)), (boxes[0].center, boxes[0].size));
            Assert.Equal((new Vector3(0f, 0.5f, 1.15f), new Vector3(1.34f, 1f, 3.5f)), (boxes[1].center, boxes[1].size));
            // Last picks the second box, the one along z.
            BoxCollider tiny = Boxes("selvero_FeedingTroughCornerTiny").Last();
            Assert.Equal((new Vector3(0f, 0.5f, 0.58f), new Vector3(0.8f, 0.68f, 1.85f)), (tiny.center, tiny.size));
            Assert.Single(Parts("selvero_FeedingTroughCorner", "Corner floor X"));
            Assert.Equal(new Vector3(0.72f, 0.85f, 0.72f), Model("selvero_FeedingTroughCornerCompact").localScale);
            // Corner shapes have no Basin bottom part.
            Assert.Empty(Parts("selvero_FeedingTroughCorner", "Basin bottom"));
        }

        [Fact]
        public void ChickenBowlAndCurvedTroughsRebuildTheirModels()
        {
            Assert.Equal(20, Parts("selvero_ChickenFeedingBowl", "Round wooden wall").Length);
            Assert.All(Parts("selvero_ChickenFeedingBowl", "Chicken bowl foot"), foot => Assert.Equal(0.055f, foot.localPosition.y));
            Assert.Empty(Parts("selvero_ChickenFeedingBowl", "Basin bottom"));

            Transform[] rims = Parts("selvero_FeedingTroughCurved", "Front outward rim continuous curved");
            Mesh bent = Assert.Single(rims).GetComponent<MeshFilter>().sharedMesh;
            // The continuous rim is a single bent mesh of 272 vertices.
            Assert.Equal(272, bent.vertices.Length);
            Vector3 end = Parts("selvero_FeedingTroughCurved", "Cross support").Select(t => t.localPosition).OrderBy(p => p.x).Last();
            // The outermost support lies 2.02 units of arc along radius 6.5, about 0.311 rad, so z
            // is about 6.5 minus 6.19, roughly 0.31.
            Assert.Equal(6.5f - Mathf.Cos(2.02f / 6.5f) * 6.5f, end.z, 3);
            Vector3[] feed = Parts("selvero_FeedingTroughCurvedCompact", "VisibleFeed").Single().GetComponent<MeshFilter>().sharedMesh.vertices;
            // The compact curved feed starts at x = sin(-2.265 * 0.7 / 4.8) * (4.8 + 0.345).
            Assert.Equal(Mathf.Sin(-2.265f * 0.7f / 4.8f) * (4.8f + 0.345f), feed[0].x, 3);
            Assert.Equal(2, Parts("selvero_FeedingTroughCurvedTiny", "Cross support").Count(t => t.gameObject.activeSelf));
        }

        [Fact]
        public void FailedRegistrationIsLoggedNotThrown()
        {
            GameObject chest = Prefab("piece_chest_wood");
            int hash = "piece_chest_wood".GetStableHashCode();
            // Removing the chest prefab makes registration fail. The finally block restores it
            // because every test shares the scene.
            ZNetScene.instance.m_namedPrefabs.Remove(hash);
            try
            {
                AccessTools.Method(TroughPlugin.GetType(), "RegisterTrough").Invoke(TroughPlugin, null);
            }
            finally
            {
                ZNetScene.instance.m_namedPrefabs[hash] = chest;
            }
            // The failure reaches the log as an error instead of escaping Invoke as an exception.
            Assert.Contains(GameHost.Log, line => line.StartsWith("[Error  :Animal Feeding Trough] Could not register feeding troughs:"));
            // The hammer still holds ten pieces, so the failed run added no entries.
            Assert.Equal(10, ZNetScene.instance.GetPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces.Count);
        }

        [Fact]
        public void NamesFollowTheGamesLanguage()
        {
            Localization.instance.SetLanguage("German");
            try
            {
                Assert.Equal("Großer Futtertrog", LocalizationManager.Instance.TryTranslate("$selvero_trough_name"));
                Localization.instance.SetLanguage("Japanese");
                Assert.Equal("ニワトリ用の餌皿", LocalizationManager.Instance.TryTranslate("$selvero_chicken_bowl_name"));
            }
            finally
            {
                // Language is shared game state, so it is reset to English even after a failed
                // assert.
                Localization.instance.SetLanguage("English");
            }
        }
    }
}
