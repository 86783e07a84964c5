// Stand-in for the game's vanilla content that the plug-ins use: the wooden chest that the troughs are
// cloned from, the workbench, the hammer and its piece table, building materials, foods, a tameable
// boar that eats some of them, and a raspberry bush. Blank parts, no art. Not the game's content.
using System;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    internal static class VanillaContent
    {
        internal static void Register(ZNetScene scene)
        {
            var hammerTable = new GameObject("_HammerPieceTable");
            Engine.MakeAsset(hammerTable);
            hammerTable.AddComponent<PieceTable>();

            GameObject hammer = Item(scene, "Hammer", "$item_hammer", ItemDrop.ItemData.ItemType.Tool, 1);
            hammer.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = hammerTable.GetComponent<PieceTable>();
            Item(scene, "Hoe", "$item_hoe", ItemDrop.ItemData.ItemType.Tool, 1);
            Item(scene, "Wood", "$item_wood", ItemDrop.ItemData.ItemType.Material, 50);
            Item(scene, "BronzeNails", "$item_bronzenails", ItemDrop.ItemData.ItemType.Material, 100);
            string[] foods = { "Raspberry", "Blueberries", "Carrot" };
            foreach (string food in foods) Item(scene, food, "$item_" + food.ToLowerInvariant(), ItemDrop.ItemData.ItemType.Consumable, 50);

            GameObject chest = Prefab(scene, "piece_chest_wood", "piece", new Vector3(1.5f, 1f, 1f), typeof(ZNetView), typeof(Piece), typeof(Container), typeof(WearNTear));
            chest.GetComponent<Container>().m_name = "$piece_chestwood";
            chest.GetComponent<Container>().m_width = 5;
            chest.GetComponent<Piece>().m_name = "$piece_chestwood";
            Model(chest, "wood");

            GameObject workbench = Prefab(scene, "piece_workbench", "piece", new Vector3(2f, 1f, 1f), typeof(ZNetView), typeof(Piece), typeof(CraftingStation), typeof(WearNTear));
            workbench.GetComponent<CraftingStation>().m_name = "$piece_workbench";
            workbench.GetComponent<CraftingStation>().m_rangeBuild = 20f;
            workbench.GetComponent<Piece>().m_name = "$piece_workbench";

            GameObject boar = Prefab(scene, "Boar", "character", new Vector3(0.8f, 0.8f, 1.2f), typeof(ZNetView), typeof(Character), typeof(Tameable), typeof(MonsterAI));
            boar.GetComponent<Character>().m_name = "$enemy_boar";
            boar.GetComponent<MonsterAI>().m_consumeItems = foods.Select(f => scene.GetPrefab(f).GetComponent<ItemDrop>()).ToList();

            GameObject bush = Prefab(scene, "Pickable_Raspberry", "item", new Vector3(0.6f, 0.8f, 0.6f), typeof(ZNetView), typeof(Pickable));
            bush.GetComponent<Pickable>().m_itemPrefab = scene.GetPrefab("Raspberry");
            Model(bush, "leaves");
        }

        private static GameObject Prefab(ZNetScene scene, string name, string layer, Vector3 size, params Type[] components)
        {
            var prefab = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
            Engine.MakeAsset(prefab);
            foreach (Type type in components) prefab.AddComponent(type);
            BoxCollider collider = prefab.AddComponent<BoxCollider>();
            collider.center = new Vector3(0f, size.y * 0.5f, 0f);
            collider.size = size;
            scene.m_prefabs.Add(prefab);
            scene.m_namedPrefabs[name.GetStableHashCode()] = prefab;
            return prefab;
        }

        private static GameObject Item(ZNetScene scene, string name, string token, ItemDrop.ItemData.ItemType type, int maxStack)
        {
            GameObject prefab = Prefab(scene, name, "item", new Vector3(0.3f, 0.3f, 0.3f), typeof(ZNetView), typeof(ItemDrop), typeof(Rigidbody));
            ItemDrop.ItemData data = prefab.GetComponent<ItemDrop>().m_itemData;
            data.m_shared = new ItemDrop.ItemData.SharedData { m_name = token, m_itemType = type, m_maxStackSize = maxStack };
            data.m_dropPrefab = prefab;
            Model(prefab, "blank");
            return prefab;
        }

        private static void Model(GameObject prefab, string material)
        {
            var model = new GameObject("model");
            model.transform.SetParent(prefab.transform, false);
            model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "blank" };
            model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = material };
        }
    }
}
