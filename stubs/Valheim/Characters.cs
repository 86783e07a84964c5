// Stand-in for the game's characters: the avatar (Player, Humanoid, PlayerController) and tameable
// animals (Tameable, MonsterAI), written from what the plug-ins call. Not the game's code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Character : MonoBehaviour
{
    private static readonly List<Character> s_characters = new List<Character>();
    public string m_name = "";
    public float m_health = 100f;

    protected virtual void Awake() => s_characters.Add(this);
    protected virtual void OnDestroy() => s_characters.Remove(this);

    public static List<Character> GetAllCharacters() => s_characters;
    public virtual bool IsPlayer() => false;
    public bool IsDead() => m_health <= 0f;

    public void Damage(HitData hit) => OnDamaged(hit);
    protected virtual void OnDamaged(HitData hit) => m_health -= hit.m_damage;
}

public class Humanoid : Character
{
    protected Inventory m_inventory = new Inventory("Inventory", null, 8, 4);
    protected ItemDrop.ItemData m_rightItem;
    protected ItemDrop.ItemData m_leftItem;

    public Inventory GetInventory() => m_inventory;
    protected ItemDrop.ItemData GetRightItem() => m_rightItem;
    protected ItemDrop.ItemData GetLeftItem() => m_leftItem;
    public bool InAttack() => false;

    /// <summary>Takes a dropped item into the inventory; the drop goes away when it fits.</summary>
    public bool Pickup(GameObject go, bool autoequip = true, bool playeffects = true)
    {
        ItemDrop drop = go.GetComponent<ItemDrop>();
        if (!drop || !drop.CanPickup() || !m_inventory.AddItem(drop.m_itemData)) return false;
        Destroy(go);
        return true;
    }

    public void HideHandItems(bool displayMessage = false, bool force = false)
    {
        m_rightItem = null;
        m_leftItem = null;
    }

    /// <summary>Tools are taken into the right hand, or put away when already there.</summary>
    protected void ToggleEquipped(ItemDrop.ItemData item)
    {
        if (item.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Tool) return;
        m_rightItem = m_rightItem == item ? null : item;
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public Transform m_eye;
    public float m_walkSpeed = 1.6f;
    public float m_runSpeed = 7f;
    public float m_maxPlaceDistance = 5f;
    public float m_autoPickupRange = 2f;
    /// <summary>Stand-in states that the host sets: being sensed or targeted by enemies, and the blocked states.</summary>
    public bool m_sensed, m_targeted, m_teleporting, m_sleeping, m_inCutscene;
    /// <summary>Where the build placement ray last hit, and whether it was within the placement distance.</summary>
    public Vector3 m_placementPoint;
    public bool m_placementValid;
    private GameObject m_hovering;
    private Character m_hoveringCreature;
    private int m_interactMask = LayerMask.GetMask("item", "piece", "Default", "character");

    protected override void Awake()
    {
        base.Awake();
        if (m_localPlayer == null) m_localPlayer = this;
        if (!m_eye)
        {
            m_eye = new GameObject("EyePos").transform;
            m_eye.SetParent(transform, false);
            m_eye.localPosition = new Vector3(0f, 1.6f, 0f);
        }
    }

    public override bool IsPlayer() => true;
    public bool IsTeleporting() => m_teleporting;
    public bool IsSleeping() => m_sleeping;
    public bool InCutscene() => m_inCutscene;
    public bool IsSensed() => m_sensed;
    public bool IsTargeted() => m_targeted;
    public GameObject GetHoverObject() => m_hovering;

    private bool TakeInput() => !Menu.IsVisible() && !Console.IsVisible() && !IsDead();

    /// <summary>The avatar's own handling of its keys, auto-pickup and build placement.</summary>
    private void Update()
    {
        bool takeInput = TakeInput();
        if (takeInput)
        {
            for (int i = 1; i <= 8; i++)
                if (ZInput.GetButtonDown("Hotbar" + i)) UseHotbarItem(i);
            if (ZInput.GetButtonDown("Hide")) HideHandItems();
            if (ZInput.GetButtonDown("Use") && m_hovering) m_hovering.GetComponentInParent<Interactable>()?.Interact(this, false, false);
        }
        AutoPickup(Time.deltaTime);
        UpdatePlacement(takeInput, Time.deltaTime);
    }

    private void AutoPickup(float dt)
    {
        foreach (ItemDrop item in ItemDrop.s_instances.ToList())
            if (item && item.m_autoPickup && !item.IsPiece() && item.CanPickup() &&
                Vector3.Distance(item.transform.position, transform.position) <= m_autoPickupRange)
                Pickup(item.gameObject, true, true);
    }

    /// <summary>Aims the build placement along the game camera's view, within the placement distance.</summary>
    private void UpdatePlacement(bool takeInput, float dt)
    {
        m_placementValid = false;
        if (!takeInput || m_rightItem?.m_shared.m_buildPieces == null || !GameCamera.instance) return;
        Transform view = GameCamera.instance.transform;
        if (!Physics.Raycast(view.position, view.forward, out RaycastHit hit, 50f, LayerMask.GetMask("terrain", "piece"))) return;
        m_placementPoint = hit.point;
        m_placementValid = Vector3.Distance(m_eye.position, hit.point) <= m_maxPlaceDistance;
    }

    /// <summary>Animations are the renderer's; the stand-in plays none.</summary>
    private void DoInteractAnimation(GameObject target) { }

    public void UseHotbarItem(int index)
    {
        ItemDrop.ItemData item = m_inventory.GetItemAt(index - 1, 0);
        if (item != null) ToggleEquipped(item);
    }

    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null) =>
        MessageHud.instance?.ShowMessage(type, msg, amount, icon);

    // Declared here so that a patch on Player.OnDamaged sees only the player's damage.
    protected override void OnDamaged(HitData hit) => base.OnDamaged(hit);

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_localPlayer == this) m_localPlayer = null;
    }
}

public class PlayerController : MonoBehaviour
{
    public static float m_mouseSens = 1f;
    public static float m_gamepadSens = 1f;
    public static Vector2 cameraDirectionLock;
    private Player m_character;

    private void Awake() => m_character = GetComponent<Player>();

    private bool TakeInput() => !Menu.IsVisible() && !Console.IsVisible() && !Game.IsPaused();

    /// <summary>Walks the avatar along the view's ground plane by the movement keys and the left stick.</summary>
    private void Update()
    {
        if (!TakeInput() || !GameCamera.instance) return;
        Vector3 forward = GameCamera.instance.transform.forward, right = GameCamera.instance.transform.right;
        forward.y = 0f; right.y = 0f;
        Vector3 move = Vector3.zero;
        if (ZInput.GetButton("Forward")) move += forward.normalized;
        if (ZInput.GetButton("Backward")) move -= forward.normalized;
        if (ZInput.GetButton("Right")) move += right.normalized;
        if (ZInput.GetButton("Left")) move -= right.normalized;
        move += right.normalized * ZInput.GetJoyLeftStickX() - forward.normalized * ZInput.GetJoyLeftStickY();
        float speed = ZInput.GetButton("Run") ? m_character.m_runSpeed : m_character.m_walkSpeed;
        transform.position += move * (speed * Time.deltaTime);
    }
}

public class Tameable : MonoBehaviour
{
    public float m_fedDuration = 30f;
    private float m_fedUntil = float.MinValue;

    public bool IsHungry() => Time.time >= m_fedUntil;
    public void OnConsumedItem(ItemDrop item) => m_fedUntil = Time.time + m_fedDuration;
}

public class MonsterAI : MonoBehaviour
{
    public List<ItemDrop> m_consumeItems = new List<ItemDrop>();
    public float m_consumeSearchRange = 5f;
    public float m_consumeRange = 2f;
    private ItemDrop m_consumeTarget;
    private float m_consumeSearchTimer;

    private bool CanConsume(ItemDrop.ItemData item) => m_consumeItems.Any(food => food.m_itemData.m_shared.m_name == item.m_shared.m_name);

    /// <summary>Eats the target when it is in reach, while hungry; the drop goes away.</summary>
    private void Update()
    {
        m_consumeSearchTimer += Time.deltaTime;
        Tameable tameable = GetComponent<Tameable>();
        if (!m_consumeTarget || tameable && !tameable.IsHungry() ||
            Vector3.Distance(m_consumeTarget.transform.position, transform.position) > m_consumeRange) return;
        if (tameable) tameable.OnConsumedItem(m_consumeTarget);
        m_consumeTarget.m_itemData.m_stack = 0;
        Destroy(m_consumeTarget.gameObject);
        m_consumeTarget = null;
    }
}
