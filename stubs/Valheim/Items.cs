// Stand-in for the game's items, inventories, containers and build pieces, written from what the
// plug-ins call. Not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface Hoverable
{
    float GetHoverOffset();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
}

public struct Vector2i
{
    public int x, y;
    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class ItemDrop : MonoBehaviour, Hoverable, Interactable
{
    internal static readonly List<ItemDrop> s_instances = new List<ItemDrop>();
    public ItemData m_itemData = new ItemData();
    public bool m_autoPickup = true;
    private ZNetView m_nview;
    private float m_slowUpdateTimer;
    private bool m_ownRequested;

    [Serializable]
    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public GameObject m_dropPrefab;
        public Vector2i m_gridPos;

        public ItemData Clone() => (ItemData)MemberwiseClone();

        public enum ItemType { None, Material, Consumable, Tool }

        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType = ItemType.Material;
            public int m_maxStackSize = 1;
            public bool m_autoStack = true;
            public PieceTable m_buildPieces;
        }
    }

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        s_instances.Add(this);
    }

    private void OnDestroy() => s_instances.Remove(this);

    private void Update()
    {
        if (m_ownRequested) { m_nview.GetZDO().SetOwner(ZDO.LocalSessionID); m_ownRequested = false; }
        m_slowUpdateTimer += Time.deltaTime;
        if (m_slowUpdateTimer < 1f) return;
        m_slowUpdateTimer = 0f;
        SlowUpdate();
    }

    private void SlowUpdate()
    {
        if (m_itemData.m_shared.m_autoStack) AutoStackItems();
    }

    /// <summary>Pulls nearby drops of the same item that also auto-stack into this one, up to a full stack.</summary>
    private void AutoStackItems()
    {
        if (!CanPickup()) return;
        foreach (ItemDrop other in s_instances.ToArray())
        {
            if (other == this || !other || !other.m_itemData.m_shared.m_autoStack || other.m_itemData.m_shared.m_name != m_itemData.m_shared.m_name ||
                Vector3.Distance(other.transform.position, transform.position) > 4f ||
                m_itemData.m_stack + other.m_itemData.m_stack > m_itemData.m_shared.m_maxStackSize) continue;
            m_itemData.m_stack += other.m_itemData.m_stack;
            other.m_itemData.m_stack = 0;
            Destroy(other.gameObject);
        }
    }

    public bool CanPickup() => !m_nview || !m_nview.IsValid() || m_nview.IsOwner();

    /// <summary>Asks the owner for the object; it is handed over on this drop's next frame.</summary>
    public void RequestOwn() { if (m_nview && m_nview.IsValid() && !m_nview.IsOwner()) m_ownRequested = true; }

    /// <summary>The stand-in keeps item data on the component, so there is nothing to read back from the ZDO.</summary>
    public void Load() { }

    public bool IsPiece() => GetComponent<Piece>() != null;

    public bool Pickup(Humanoid character) => CanPickup() && character.Pickup(gameObject, true, true);

    public float GetHoverOffset() => 0f;
    public bool Interact(Humanoid user, bool hold, bool alt) => !hold && Pickup(user);

    public static ItemDrop DropItem(ItemData item, int amount, Vector3 position, Quaternion rotation)
    {
        ItemDrop drop = Instantiate(item.m_dropPrefab, position, rotation).GetComponent<ItemDrop>();
        drop.m_itemData = item.Clone();
        drop.m_itemData.m_stack = amount;
        return drop;
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly int m_width, m_height;
    public Action m_onChanged;

    public Inventory(string name, Sprite bkg, int w, int h) { m_width = w; m_height = h; }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public ItemDrop.ItemData GetItemAt(int x, int y) => m_inventory.FirstOrDefault(i => i.m_gridPos.x == x && i.m_gridPos.y == y);

    private IEnumerable<ItemDrop.ItemData> OpenStacks(ItemDrop.ItemData item) =>
        m_inventory.Where(i => i.m_shared.m_name == item.m_shared.m_name && i.m_stack < i.m_shared.m_maxStackSize);

    public bool CanAddItem(ItemDrop.ItemData item, int stack = -1)
    {
        if (stack < 0) stack = item.m_stack;
        int room = (m_width * m_height - m_inventory.Count) * item.m_shared.m_maxStackSize +
                   OpenStacks(item).Sum(i => i.m_shared.m_maxStackSize - i.m_stack);
        return room >= stack;
    }

    /// <summary>Fills open stacks of the same item first, then the first free slots.</summary>
    public bool AddItem(ItemDrop.ItemData item)
    {
        if (!CanAddItem(item)) return false;
        foreach (ItemDrop.ItemData stack in OpenStacks(item).ToList())
        {
            int moved = Math.Min(item.m_stack, stack.m_shared.m_maxStackSize - stack.m_stack);
            stack.m_stack += moved;
            item.m_stack -= moved;
        }
        while (item.m_stack > 0)
        {
            ItemDrop.ItemData placed = item.Clone();
            placed.m_stack = Math.Min(item.m_stack, item.m_shared.m_maxStackSize);
            item.m_stack -= placed.m_stack;
            int slot = Enumerable.Range(0, m_width * m_height).First(s => GetItemAt(s % m_width, s / m_width) == null);
            placed.m_gridPos = new Vector2i(slot % m_width, slot / m_width);
            m_inventory.Add(placed);
        }
        Changed(true, true);
        return true;
    }

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        if (!m_inventory.Contains(item)) return false;
        item.m_stack -= amount;
        if (item.m_stack <= 0) m_inventory.Remove(item);
        Changed(true, true);
        return true;
    }

    private void Changed(bool save, bool notify) => m_onChanged?.Invoke();

    public void Save(ZPackage pkg)
    {
        pkg.Write(m_inventory.Count);
        // Each item is saved here as only its prefab name and stack, whereas the game's
        // Inventory.Save also writes a version and, per item, data such as durability, grid
        // position, equipped state and quality.
        foreach (ItemDrop.ItemData item in m_inventory) { pkg.Write(item.m_dropPrefab.name); pkg.Write(item.m_stack); }
    }

    /// <summary>Replaces the contents with the saved items, each added as AddItem adds it.</summary>
    public void Load(ZPackage pkg)
    {
        m_inventory.Clear();
        int count = pkg.ReadInt();
        for (int i = 0; i < count; i++)
        {
            GameObject prefab = ZNetScene.instance.GetPrefab(pkg.ReadString());
            int stack = pkg.ReadInt();
            if (!prefab) continue;
            ItemDrop.ItemData item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
            item.m_stack = stack;
            // Loaded items go through AddItem here, so they merge into open stacks and take the
            // first free slots; the game puts each loaded item back at its saved grid position.
            AddItem(item);
        }
    }
}

public class Container : MonoBehaviour, Hoverable, Interactable
{
    public enum PrivacySetting { Private, Group, Public }
    public string m_name = "Container";
    public int m_width = 3;
    public int m_height = 2;
    public PrivacySetting m_privacy = PrivacySetting.Private;
    private Inventory m_inventory;
    private ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_inventory = new Inventory(m_name, null, m_width, m_height);
        string saved = m_nview.GetZDO().GetString("items", "");
        if (saved != "") m_inventory.Load(new ZPackage(saved));
        m_inventory.m_onChanged = Save;
    }

    public Inventory GetInventory() => m_inventory;

    private void Save()
    {
        if (!m_nview.IsOwner()) return;
        var pkg = new ZPackage();
        m_inventory.Save(pkg);
        m_nview.GetZDO().Set("items", pkg.GetBase64());
    }

    public float GetHoverOffset() => 0f;
    /// <summary>Opening the chest's window is the game's UI; the stand-in only reports that it opened.</summary>
    public bool Interact(Humanoid user, bool hold, bool alt) => !hold;
}

public class Pickable : MonoBehaviour, Hoverable, Interactable
{
    public GameObject m_itemPrefab;
    public int m_amount = 1;
    private bool m_picked;

    public float GetHoverOffset() => 0f;

    /// <summary>Drops the item beside the plant and hides it until it regrows (it does not, in the stand-in).</summary>
    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (m_picked || hold) return false;
        m_picked = true;
        ItemDrop.DropItem(m_itemPrefab.GetComponent<ItemDrop>().m_itemData, m_amount, transform.position + Vector3.up * 0.2f, Quaternion.identity);
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) renderer.enabled = false;
        return true;
    }
}

public class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class Piece : MonoBehaviour
{
    public enum PieceCategory { Misc, Crafting, BuildingWorkbench, BuildingStonecutter, Furniture }

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
    }

    public string m_name = "";
    public string m_description = "";
    public Sprite m_icon;
    public PieceCategory m_category;
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = new Requirement[0];

    /// <summary>Drops each resource where the piece stands.</summary>
    public void DropResources()
    {
        foreach (Requirement requirement in m_resources)
            ItemDrop.DropItem(requirement.m_resItem.m_itemData, requirement.m_amount, transform.position, Quaternion.identity);
    }
}

public class HitData
{
    public float m_damage;
    public Character m_attacker;
    public Character GetAttacker() => m_attacker;
}

public class WearNTear : MonoBehaviour
{
    public float m_health = 100f;
    /// <summary>
    /// Here the raw damage is subtracted and nothing happens at zero health; in the game, damage is
    /// applied by the owner after the piece's resistances, and the piece breaks when its health
    /// runs out.
    /// </summary>
    public void Damage(HitData hit) => m_health -= hit.m_damage;
}

public class CraftingStation : MonoBehaviour
{
    private static readonly List<CraftingStation> m_allStations = new List<CraftingStation>();
    public string m_name = "";
    public float m_rangeBuild = 10f;

    private void Start() => m_allStations.Add(this);
    private void OnDestroy() => m_allStations.Remove(this);
    public float GetStationBuildRange() => m_rangeBuild;
}
