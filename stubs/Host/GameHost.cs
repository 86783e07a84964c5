// Stand-in host: the game's and the mod loader's part, shared by the example and the tests. It boots a
// small world with the game's vanilla content, creates plug-in classes as BepInEx does, raises Jotunn's
// vanilla-prefabs event and runs frames. Not the game, not BepInEx.
using System;
using System.Collections.Generic;
using BepInEx;
using Jotunn.Managers;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class GameHost
    {
        public const float FrameTime = 1f / 30f;
        private static GameObject s_manager;

        public static Player LocalPlayer => Player.m_localPlayer;
        public static IReadOnlyList<string> Log => Debug.Messages;

        /// <summary>Boots the world once: vanilla prefabs, camera, HUD, menus, terrain and the local player.</summary>
        public static void Boot(string configPath)
        {
            if (s_manager) return;
            Paths.ConfigPath = configPath;
            var main = new GameObject("_GameMain");
            main.AddComponent<ZNetScene>();
            main.AddComponent<ZoneSystem>();
            main.AddComponent<MessageHud>();
            main.AddComponent<Minimap>();
            main.AddComponent<Console>();
            Hud hud = main.AddComponent<Hud>();
            hud.m_pieceSelectionWindow = Child(main, "PieceSelection");
            Menu menu = main.AddComponent<Menu>();
            menu.m_root = Child(main, "MenuRoot").transform;
            VanillaContent.Register(ZNetScene.instance);

            new GameObject("Main Camera").AddComponent<GameCamera>();
            var terrain = new GameObject("Terrain") { layer = LayerMask.NameToLayer("terrain") };
            BoxCollider ground = terrain.AddComponent<BoxCollider>();
            ground.center = new Vector3(0f, -0.5f, 0f);
            ground.size = new Vector3(2000f, 1f, 2000f);

            var player = new GameObject("Player") { layer = LayerMask.NameToLayer("character") };
            player.AddComponent<ZNetView>();
            player.AddComponent<Player>();
            player.AddComponent<PlayerController>();
            player.AddComponent<Rigidbody>();
            BoxCollider body = player.AddComponent<BoxCollider>();
            body.center = new Vector3(0f, 0.9f, 0f);
            body.size = new Vector3(0.6f, 1.8f, 0.6f);

            s_manager = new GameObject("BepInEx_Manager");
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(false);
            return child;
        }

        /// <summary>Creates the plug-in class on the loader's object, as BepInEx does, so its Awake runs.</summary>
        public static T LoadPlugin<T>() where T : BaseUnityPlugin
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(typeof(T), typeof(BepInPlugin));
            Debug.Messages.Add($"[Info   :   BepInEx] Loading [{info.Name} {info.Version}]");
            return s_manager.AddComponent<T>();
        }

        /// <summary>Jotunn's announcement that the vanilla prefabs are available.</summary>
        public static void AnnounceVanillaPrefabs() => PrefabManager.AnnounceVanillaPrefabs();

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Frame(FrameTime);
        }

        public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / FrameTime));

        /// <summary>Places a registered prefab in the world, as the game places a piece or spawns a creature.</summary>
        public static GameObject Spawn(string prefabName, Vector3 position, float yaw = 0f) =>
            Object.Instantiate(ZNetScene.instance.GetPrefab(prefabName), position, Quaternion.Euler(0f, yaw, 0f));

        /// <summary>One item of a registered item prefab, as a new stack.</summary>
        public static ItemDrop.ItemData Item(string prefabName, int stack = 1)
        {
            ItemDrop.ItemData item = ZNetScene.instance.GetPrefab(prefabName).GetComponent<ItemDrop>().m_itemData.Clone();
            item.m_stack = stack;
            return item;
        }
    }
}
