using System.Linq;
using HarmonyLib;
using StandIn;
using UnityEngine;
using Xunit;

namespace PluginTests
{
    public class TroughPlayTests : HostTest
    {
        /// <summary>
        /// CenterMessages counts only this exact text, so other center messages do not disturb the
        /// before and after counts.
        /// </summary>
        private const string FoodOnly = "Only food eaten by tameable animals can be placed in this trough.";

        private static Inventory Stock(GameObject trough) => trough.GetComponent<Container>().GetInventory();
        /// <summary>
        /// Read by reflection because the field is private; the tests take null to mean no serving
        /// was handed to the animal.
        /// </summary>
        private static ItemDrop Target(GameObject animal) => (ItemDrop)AccessTools.Field(typeof(MonsterAI), "m_consumeTarget").GetValue(animal.GetComponent<MonsterAI>());
        /// <summary>
        /// Passing true includes inactive children, so a hidden feed is still found and reports
        /// false; Single throws unless exactly one child has this name.
        /// </summary>
        private static bool FeedShown(GameObject trough) => trough.GetComponentsInChildren<Transform>(true).Single(t => t.name == "VisibleFeed").gameObject.activeSelf;
        /// <summary>
        /// This counts every matching message shown so far, so tests compare against a count taken
        /// before they act.
        /// </summary>
        private static int CenterMessages() => MessageHud.instance.m_shown.Count(m => m.type == MessageHud.MessageType.Center && m.text == FoodOnly);

        /// <summary>A trough with raspberries and a hungry boar standing beside it, out of reach of the servings.</summary>
        private (GameObject trough, GameObject boar) FedPen(string trough, Vector3 at, Vector3 boarLocal, float yaw = 0f)
        {
            GameObject placed = Spawn(trough, at, yaw);
            // Five raspberries in one stack; each serving takes one, so later checks expect 4 and
            // then 3.
            Stock(placed).AddItem(GameHost.Item("Raspberry", 5));
            // boarLocal is in the trough's frame, so the boar keeps its side of the trough however
            // the trough is turned by yaw.
            GameObject boar = Spawn("Boar", placed.transform.TransformPoint(boarLocal));
            // At 0.1 the boar cannot eat a serving, which stays in place until a test widens this
            // range.
            boar.GetComponent<MonsterAI>().m_consumeRange = 0.1f;
            return (placed, boar);
        }

        [Fact]
        public void TroughsTakeOnlyFoodAndSayWhy()
        {
            GameObject trough = Spawn("selvero_FeedingTrough", new Vector3(200f, 0f, 0f));
            int before = CenterMessages();
            // Raspberry is accepted, while Wood and BronzeNails are refused by both CanAddItem and
            // AddItem.
            Assert.True(Stock(trough).AddItem(GameHost.Item("Raspberry", 3)));
            Assert.False(Stock(trough).CanAddItem(GameHost.Item("Wood", 3)));
            Assert.False(Stock(trough).AddItem(GameHost.Item("Wood", 3)));
            Assert.False(Stock(trough).AddItem(GameHost.Item("BronzeNails")));
            // Three refusals in a row add only one message. After 1.6 simulated seconds a further
            // refusal adds a second one.
            Assert.Equal(before + 1, CenterMessages());
            GameHost.Seconds(1.6f);
            Assert.False(Stock(trough).AddItem(GameHost.Item("Wood")));
            Assert.Equal(before + 2, CenterMessages());
            Assert.Equal(new[] { "$item_raspberry" }, Stock(trough).GetAllItems().Select(i => i.m_shared.m_name));

            // A plain chest takes wood and shows no message, which keeps the filter and the notice
            // limited to troughs.
            GameObject chest = Spawn("piece_chest_wood", new Vector3(205f, 0f, 0f));
            Assert.True(Stock(chest).AddItem(GameHost.Item("Wood", 3)));
            Assert.Equal(before + 2, CenterMessages());
        }

        [Fact]
        public void SavedNonFoodLoadsBackIntoATrough()
        {
            GameObject trough = Spawn("selvero_FeedingTrough", new Vector3(210f, 0f, 0f));
            // Builds a 6 by 1 inventory holding non-food and round-trips it through a base64
            // ZPackage.
            var saved = new Inventory("saved", null, 6, 1);
            saved.AddItem(GameHost.Item("Wood", 7));
            saved.AddItem(GameHost.Item("Carrot", 2));
            var package = new ZPackage();
            saved.Save(package);
            Stock(trough).Load(new ZPackage(package.GetBase64()));
            // Loading keeps the wood and the carrot even though adding wood directly is refused
            // below.
            Assert.Equal(new[] { "$item_wood", "$item_carrot" }, Stock(trough).GetAllItems().Select(i => i.m_shared.m_name));
            Assert.False(Stock(trough).AddItem(GameHost.Item("Wood")));
        }

        [Fact]
        public void OwnerServesOneItemToAHungryAnimalAndShowsTheFeed()
        {
            (GameObject trough, GameObject boar) = FedPen("selvero_FeedingTrough", new Vector3(300f, 0f, 0f), new Vector3(1f, 0f, 2f), 90f);
            // After 2.5 seconds one raspberry has been served: the stack goes from 5 to 4 and the
            // boar's search range reads 16.
            GameHost.Seconds(2.5f);
            ItemDrop serving = Target(boar);
            Assert.NotNull(serving);
            Assert.Equal(4, Stock(trough).GetAllItems().Single().m_stack);
            Assert.Equal(16f, boar.GetComponent<MonsterAI>().m_consumeSearchRange);
            // The expected point is the trough-local offset turned into world space by the
            // trough's 90 degree yaw.
            Near(trough.transform.TransformPoint(new Vector3(0.55f, 0.12f, 0.95f)), serving.transform.position);
            Assert.True(FeedShown(trough));

            // While the first serving sits uneaten, four more seconds take nothing further from
            // the stack.
            GameHost.Seconds(4f);
            Assert.Equal(4, Stock(trough).GetAllItems().Single().m_stack);

            // A wider range and a zero fed duration let the boar eat. The eaten serving then
            // compares false as a destroyed Unity object, and a new serving takes the stack to 3.
            boar.GetComponent<MonsterAI>().m_consumeRange = 2f;
            boar.GetComponent<Tameable>().m_fedDuration = 0f;
            GameHost.Seconds(0.5f);
            Assert.False(serving);
            GameHost.Seconds(2f);
            Assert.Equal(3, Stock(trough).GetAllItems().Single().m_stack);

            // Once the trough is emptied, the visible feed is hidden again within four seconds.
            Stock(trough).RemoveItem(Stock(trough).GetAllItems().Single(), 3);
            GameHost.Seconds(4f);
            Assert.False(FeedShown(trough));
        }

        [Fact]
        public void ServingsGoToTheAnimalsSideOfEachShape()
        {
            (GameObject corner, GameObject cornerBoar) = FedPen("selvero_FeedingTroughCorner", new Vector3(400f, 0f, 0f), new Vector3(0.2f, 0f, 3f));
            (GameObject straight, GameObject straightBoar) = FedPen("selvero_FeedingTroughCompact", new Vector3(400f, 0f, 100f), new Vector3(-2f, 0f, -1.5f), 45f);
            (GameObject curved, GameObject curvedBoar) = FedPen("selvero_FeedingTroughCurved", new Vector3(400f, 0f, 200f), new Vector3(1.6f, 0f, 3f));
            (GameObject bowl, GameObject bowlBoar) = FedPen("selvero_ChickenFeedingBowl", new Vector3(400f, 0f, 300f), new Vector3(0f, 0f, -2f));
            GameHost.Seconds(2.5f);
            // Positions are compared in each trough's own frame, so the 45 degree yaw of the
            // compact trough drops out.
            Vector3 Local(GameObject trough, GameObject boar) => trough.transform.InverseTransformPoint(Target(boar).transform.position);
            Near(new Vector3(0.95f, 0.12f, 0.264f + 1.25f), Local(corner, cornerBoar));
            Near(new Vector3(-1.65f * 0.65f, 0.12f, -0.78f), Local(straight, straightBoar));
            // 1.65 units of arc on radius 6.5 gives an angle of about 0.254 rad. The point lies at
            // radius 5.55 around (0, 6.5) in x and z, about (1.39, 1.13).
            float angle = 1.65f / 6.5f;
            Near(new Vector3(Mathf.Sin(angle) * (6.5f - 0.95f), 0.12f, 6.5f - Mathf.Cos(angle) * (6.5f - 0.95f)), Local(curved, curvedBoar));
            // The bowl's serving sits lower, at 0.08 rather than 0.12.
            Near(new Vector3(0f, 0.08f, -0.78f), Local(bowl, bowlBoar));
        }

        [Fact]
        public void NoServingForAFedAnimalOrFromANonOwner()
        {
            (GameObject trough, GameObject boar) = FedPen("selvero_FeedingTrough", new Vector3(500f, 0f, 0f), new Vector3(0f, 0f, 2f));
            // OnConsumedItem makes this boar count as just fed.
            boar.GetComponent<Tameable>().OnConsumedItem(null);
            (GameObject foreign, GameObject foreignBoar) = FedPen("selvero_FeedingTrough", new Vector3(500f, 0f, 100f), new Vector3(0f, 0f, 2f));
            // Owner 2 makes the local game a non-owner of this trough's ZDO.
            foreign.GetComponent<ZNetView>().GetZDO().SetOwner(2);
            // This waits longer than the 2.5 seconds other tests need, yet both stacks must keep
            // all five.
            GameHost.Seconds(4.5f);
            Assert.Null(Target(boar));
            Assert.Null(Target(foreignBoar));
            Assert.Equal(5, Stock(trough).GetAllItems().Single().m_stack);
            Assert.Equal(5, Stock(foreign).GetAllItems().Single().m_stack);
        }

        [Fact]
        public void ServingsStayPut()
        {
            (GameObject trough, GameObject boar) = FedPen("selvero_FeedingTrough", new Vector3(600f, 0f, 0f), new Vector3(1f, 0f, 2f));
            GameHost.Seconds(2.5f);
            ItemDrop serving = Target(boar);
            Player player = GameHost.LocalPlayer;
            Vector3 home = player.transform.position;
            // A loose raspberry three units away is a control that is not a serving.
            ItemDrop loose = ItemDrop.DropItem(GameHost.Item("Raspberry"), 1, serving.transform.position + Vector3.right * 3f, Quaternion.identity);
            // The player is shared by every test, so the finally block puts it back even when an
            // assert fails.
            player.transform.position = serving.transform.position;
            try
            {
                // Both pickup paths, the player's and the item's, refuse the serving.
                Assert.False(player.Pickup(serving.gameObject, true, true));
                Assert.False(serving.Pickup(player));
                GameHost.Seconds(2f);
            }
            finally { player.transform.position = home; }
            Assert.True(serving);
            Assert.True(loose);
            // Neither the serving nor the loose drop was merged or picked up.
            Assert.Equal((1, 1), (serving.m_itemData.m_stack, loose.m_itemData.m_stack));
            Assert.False(serving.m_autoPickup);
            // A serving is hidden, is never auto-picked up, and is frozen in place.
            Assert.All(serving.GetComponentsInChildren<Renderer>(true), r => Assert.False(r.enabled));
            Assert.Equal(RigidbodyConstraints.FreezeAll, serving.GetComponent<Rigidbody>().constraints);
            // The loose drop was not made through Spawn, so Dispose would not remove it.
            Object.DestroyImmediate(loose.gameObject);
        }

        [Fact]
        public void TamedAnimalsCannotDamageTroughs()
        {
            GameObject trough = Spawn("selvero_FeedingTrough", new Vector3(700f, 0f, 0f));
            GameObject chest = Spawn("piece_chest_wood", new Vector3(705f, 0f, 0f));
            GameObject boar = Spawn("Boar", new Vector3(700f, 0f, 3f));
            // A boar's hit leaves the trough at 100. The player's 10 and an attacker-less 5 bring
            // it to 85.
            trough.GetComponent<WearNTear>().Damage(new HitData { m_damage = 10f, m_attacker = boar.GetComponent<Character>() });
            Assert.Equal(100f, trough.GetComponent<WearNTear>().m_health);
            trough.GetComponent<WearNTear>().Damage(new HitData { m_damage = 10f, m_attacker = GameHost.LocalPlayer });
            trough.GetComponent<WearNTear>().Damage(new HitData { m_damage = 5f });
            Assert.Equal(85f, trough.GetComponent<WearNTear>().m_health);
            // The same boar hit still damages a chest, to 90, so only troughs are shielded.
            chest.GetComponent<WearNTear>().Damage(new HitData { m_damage = 10f, m_attacker = boar.GetComponent<Character>() });
            Assert.Equal(90f, chest.GetComponent<WearNTear>().m_health);
        }

        [Fact]
        public void OldSavesSpawnTheStandardTrough()
        {
            var zdo = new ZDO { m_position = new Vector3(800f, 0f, 0f) };
            // The trough plug-in patches CreateObject. It turns this hash into the standard
            // trough, rewrites the ZDO's prefab hash, and keeps the same ZDO.
            zdo.SetPrefab(160077371);
            GameObject spawned = ZNetScene.instance.CreateObject(zdo);
            try
            {
                Assert.Equal("selvero_FeedingTrough(Clone)", spawned.name);
                Assert.Equal("selvero_FeedingTrough".GetStableHashCode(), zdo.GetPrefab());
                Assert.Same(spawned.GetComponent<ZNetView>().GetZDO(), zdo);
                Assert.Equal("selvero_FeedingTrough", ZNetScene.instance.GetPrefab(160077371).name);
            }
            finally { Object.DestroyImmediate(spawned); }
        }
    }
}
