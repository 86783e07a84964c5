/*
 * Lures hungry tamed animals near a trough container and feeds them one item at a time from the
 * container's inventory. Update refreshes the feed model every 0.35 seconds, then runs a search
 * every 2 seconds. In each search, every client raises the food search range of nearby animals it
 * owns. Only the trough's network owner drops servings, and it keeps just one out at a time in
 * _currentServing. A serving is a one-item clone placed by variant-specific geometry, hidden,
 * flagged in its ZDO and then removed from the inventory. Private game members are reached through
 * cached reflection handles that may be null, and each use checks for null first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace AnimalFeedingTrough;

/// <summary>
/// Reads its Container and ZNetView from the same object and its feed models from children named
/// TroughModelV3.FeedName; when the first two are missing, only the feed refresh in Update runs.
/// </summary>
public sealed class TroughFeeder : MonoBehaviour
{
    /// <summary>
    /// Radius in world units around the trough's pivot, used both to pick animals and as the
    /// minimum consume search range given to them.
    /// </summary>
    private const float AttractionRange = 16f;

    /// <summary>
    /// AccessTools returns null when a member is not found, so every use of these handles checks
    /// for null and skips that step.
    /// </summary>
    private static readonly MethodInfo CanConsumeMethod =
        AccessTools.Method(typeof(MonsterAI), "CanConsume");
    private static readonly MethodInfo InventoryChangedMethod =
        AccessTools.Method(typeof(Inventory), "Changed", new[] { typeof(bool), typeof(bool) });
    private static readonly MethodInfo ContainerSaveMethod =
        AccessTools.Method(typeof(Container), "Save");
    private static readonly FieldInfo ConsumeTargetField =
        AccessTools.Field(typeof(MonsterAI), "m_consumeTarget");
    private static readonly FieldInfo ConsumeSearchTimerField =
        AccessTools.Field(typeof(MonsterAI), "m_consumeSearchTimer");

    /// <summary>
    /// Filled once in Awake and toggled together by RefreshFeedVisual.
    /// </summary>
    private readonly List<GameObject> _visibleFeeds = new List<GameObject>();
    private Container _container;
    private ZNetView _view;
    /// <summary>
    /// Time.time thresholds that start at 0, so the first Update runs the search and the visual
    /// refresh at once.
    /// </summary>
    private float _nextSearch;
    private float _nextVisualRefresh;
    // Serialized so that a placed copy of the prefab keeps the variant that SetVariant gave it.
    [SerializeField] private TroughVariant _variant;
    /// <summary>
    /// Multiplier for the basin X positions in SpawnServing; 1 keeps the base spacing.
    /// </summary>
    [SerializeField] private float _lengthScale = 1f;
    /// <summary>
    /// The single serving this trough has dropped that may still be out; Update clears it once it
    /// is empty or its view is gone.
    /// </summary>
    private ItemDrop _currentServing;

    /// <summary>
    /// Setting both fields together keeps the length scale matched to the variant.
    /// </summary>
    internal void SetVariant(TroughVariant variant)
    {
        _variant = variant;
        _lengthScale = TroughVariantGeometry.LengthScale(variant);
    }

    private void Awake()
    {
        _container = GetComponent<Container>();
        _view = GetComponent<ZNetView>();
        _visibleFeeds.Clear();
        // Passing true includes inactive children, so feed models that start hidden are found too.
        foreach (Transform transform in GetComponentsInChildren<Transform>(true))
        {
            if (transform.name == TroughModelV3.FeedName)
            {
                _visibleFeeds.Add(transform.gameObject);
            }
        }
    }

    private void Update()
    {
        // Runs before the guards, so the feed model also updates on clients that don't own the
        // trough.
        RefreshFeedVisual();
        if (!_container || !_view || !_view.IsValid() || Time.time < _nextSearch)
        {
            return;
        }

        // The timer is set before the ownership check, so non-owners also widen ranges only once
        // every 2 seconds.
        _nextSearch = Time.time + 2f;
        // Runs on every client; it only changes animals whose network view this client owns.
        EnableTroughSearchForOwnedAnimals();

        // Restricting serving to the trough's owner means only one client edits this container's
        // inventory.
        if (!_view.IsOwner())
        {
            return;
        }

        // Only one food serving is out at a time. A new one is served once the current one is eaten.
        if (_currentServing)
        {
            ZNetView servingView = _currentServing.GetComponent<ZNetView>();
            // The serving still counts while it has a positive stack and a valid view; otherwise
            // the slot is freed and a new animal can be served in this same pass.
            if (_currentServing.m_itemData != null && _currentServing.m_itemData.m_stack > 0 &&
                servingView && servingView.IsValid())
            {
                return;
            }

            _currentServing = null;
        }

        // The first animal in GetAllCharacters order that is within range, tamed, hungry and
        // accepts an inventory item gets the serving, and the loop stops there.
        List<Character> candidates = Character.GetAllCharacters();
        foreach (Character character in candidates)
        {
            if (!character)
            {
                continue;
            }

            float distance = Vector3.Distance(transform.position, character.transform.position);
            if (distance > AttractionRange)
            {
                continue;
            }

            Tameable tameable = character.GetComponent<Tameable>();
            MonsterAI ai = character.GetComponent<MonsterAI>();
            if (!tameable || !ai || !CanUseTrough(character, tameable))
            {
                continue;
            }

            // Each animal's own AI decides which item it accepts, so different species can draw
            // different foods from one trough.
            ItemDrop.ItemData food = FindFood(ai);
            if (food == null)
            {
                continue;
            }

            SpawnServing(food, character);
            break;
        }
    }

    /// <summary>
    /// Only raises the range of owned, hungry, tamed animals within range, and only when the trough
    /// holds food they accept; a larger existing range is left as it is.
    /// </summary>
    private void EnableTroughSearchForOwnedAnimals()
    {
        List<Character> candidates = Character.GetAllCharacters();
        foreach (Character character in candidates)
        {
            if (!character)
            {
                continue;
            }

            float distance = Vector3.Distance(transform.position, character.transform.position);
            if (distance > AttractionRange)
            {
                continue;
            }

            Tameable tameable = character.GetComponent<Tameable>();
            MonsterAI ai = character.GetComponent<MonsterAI>();
            ZNetView characterView = character.GetComponent<ZNetView>();
            if (!tameable || !ai || !characterView || !characterView.IsValid()
                || !CanUseTrough(character, tameable) || !characterView.IsOwner())
            {
                continue;
            }

            ItemDrop.ItemData food = FindFood(ai);
            if (food != null && ai.m_consumeSearchRange < AttractionRange)
            {
                ai.m_consumeSearchRange = AttractionRange;
            }
        }
    }

    /// <summary>
    /// Distance is not checked here; both callers test AttractionRange themselves.
    /// </summary>
    private static bool CanUseTrough(Character character, Tameable tameable)
    {
        // Only hungry tamed animals use the trough.
        if (!character || !tameable || !tameable.IsHungry())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Works out a position in the trough's local space, drops a one-item clone there, points the
    /// animal's AI at it, flags and hides it, and only then takes the item from the container.
    /// </summary>
    private void SpawnServing(ItemDrop.ItemData food, Character animal)
    {
        if (food == null || animal == null || _container == null || _container.GetInventory() == null)
        {
            return;
        }

        // Place the serving at the basin nearest the animal, on the animal's side of the trough.
        Vector3 relativePosition = transform.InverseTransformPoint(animal.transform.position);
        // Basin centers along local X: three for Small and CurvedTiny, four otherwise. Example
        // with scale 1 and the animal at local x = 1.0: the distances to -1.65, -0.55, 0.55 and
        // 1.65 are 2.65, 1.55, 0.45 and 0.65, so 0.55 is chosen.
        float[] endX = _variant == TroughVariant.Small || _variant == TroughVariant.CurvedTiny
            ? new[] { -0.65f * _lengthScale, 0f, 0.65f * _lengthScale }
            : new[] { -1.65f * _lengthScale, -0.55f * _lengthScale, 0.55f * _lengthScale, 1.65f * _lengthScale };
        float basinX = endX[0];
        float bestBasinDistance = Mathf.Abs(relativePosition.x - basinX);
        // Only a strictly smaller distance replaces the best, so ties keep the earlier basin.
        foreach (float candidate in endX)
        {
            float distance = Mathf.Abs(relativePosition.x - candidate);
            if (distance < bestBasinDistance)
            {
                bestBasinDistance = distance;
                basinX = candidate;
            }
        }

        // An animal exactly on z = 0 counts as the positive side.
        float side = relativePosition.z < 0f ? -1f : 1f;
        // Base offset of 0.95 from the center line at height 0.12; the variant checks below narrow
        // it.
        Vector3 localServing = new Vector3(basinX, 0.12f, side * 0.95f);
        if (_variant == TroughVariant.Compact)
        {
            localServing.z = side * 0.78f;
        }

        if (_variant == TroughVariant.Small)
        {
            localServing.z = side * 0.70f;
        }

        if (_variant == TroughVariant.Curved || _variant == TroughVariant.CurvedCompact || _variant == TroughVariant.CurvedTiny)
        {
            // Map the straight basin position onto the arc.
            float arcRadius = _variant == TroughVariant.CurvedTiny ? 3.25f :
                _variant == TroughVariant.CurvedCompact ? 4.8f : 6.5f;
            if (_variant == TroughVariant.CurvedTiny)
            {
                localServing.z = side * 0.68f;
            }

            // basinX is treated as an arc length, and the point is set at distance (radius - z)
            // from local (0, 0, radius). Example: for Curved (radius 6.5), basinX 0.55 and z 0.95,
            // the angle is about 0.0846, x ≈ 0.47 and z ≈ 0.97.
            float angle = basinX / arcRadius;
            localServing.x = Mathf.Sin(angle) * (arcRadius - localServing.z);
            localServing.z = arcRadius - Mathf.Cos(angle) * (arcRadius - localServing.z);
        }

        if (_variant == TroughVariant.Corner || _variant == TroughVariant.CornerCompact ||
            _variant == TroughVariant.CornerTiny)
        {
            // Corner troughs have a second wing; use it when the animal stands beside that wing.
            float cornerOffset = _variant == TroughVariant.Corner ? 0.95f :
                _variant == TroughVariant.CornerCompact ? 0.68f : 0.49f;
            float cornerEnd = _variant == TroughVariant.Corner ? 1.25f :
                _variant == TroughVariant.CornerCompact ? 0.90f : 0.65f;
            // The wing offset is 0.95, 0.68 or 0.49 by variant. If the animal is farther out along
            // Z than X, the serving moves to the second wing, with X and Z swapped and pushed out
            // by cornerEnd.
            localServing.z = side * cornerOffset;
            if (Mathf.Abs(relativePosition.z) > Mathf.Abs(relativePosition.x))
            {
                localServing = new Vector3(side * cornerOffset, 0.12f, basinX + cornerEnd);
            }
        }

        if (_variant == TroughVariant.ChickenBowl)
        {
            // Place the serving on the bowl's rim facing the animal.
            Vector3 direction = new Vector3(relativePosition.x, 0f, relativePosition.z);
            // An animal right at the bowl's center has no horizontal direction, so forward is used
            // before normalizing.
            if (direction.sqrMagnitude < 0.001f)
            {
                direction = Vector3.forward;
            }

            direction.Normalize();
            // Radius 0.78 from the center; this replaces every earlier placement.
            localServing = direction * 0.78f;
            localServing.y = 0.08f;
        }

        Vector3 worldPosition = transform.TransformPoint(localServing);

        // A one-item clone is dropped, and the inventory is reduced only after the drop succeeds.
        ItemDrop.ItemData serving = food.Clone();
        serving.m_stack = 1;
        ItemDrop dropped = ItemDrop.DropItem(serving, 1, worldPosition, Quaternion.identity);
        // Returning here leaves the inventory untouched.
        if (!dropped)
        {
            Debug.LogWarning("[Animal Feeding Trough] Could not create a food serving.");
            return;
        }

        // Set before steering the animal, so Update waits on this serving even if the AI can't be
        // steered.
        _currentServing = dropped;
        MonsterAI animalAI = animal.GetComponent<MonsterAI>();
        ZNetView animalView = animal.GetComponent<ZNetView>();
        // The AI fields are written only on the client that owns the animal.
        if (animalAI && animalView && animalView.IsValid() && animalView.IsOwner())
        {
            animalAI.m_consumeSearchRange = Mathf.Max(animalAI.m_consumeSearchRange, AttractionRange);

            // Target the serving directly instead of waiting for the animal's next item scan.
            if (ConsumeTargetField != null)
            {
                ConsumeTargetField.SetValue(animalAI, dropped);
            }

            if (ConsumeSearchTimerField != null)
            {
                ConsumeSearchTimerField.SetValue(animalAI, 0f);
            }
        }

        // The flag is written only when this client owns the serving's network view.
        ZNetView servingView = dropped.GetComponent<ZNetView>();
        if (servingView && servingView.IsValid() && servingView.IsOwner())
        {
            servingView.GetZDO().Set(TroughServingProtection.Marker, true);
        }

        // Hide the serving's own visuals; the trough's feed model shows the food.
        foreach (Renderer renderer in dropped.GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = false;
        }
        // Particles are also stopped and cleared, and lights are turned off, so the dropped item
        // shows nothing of its own.
        foreach (ParticleSystem particle in dropped.GetComponentsInChildren<ParticleSystem>(true))
        {
            particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            Renderer particleRenderer = particle.GetComponent<Renderer>();
            if (particleRenderer)
            {
                particleRenderer.enabled = false;
            }
        }
        foreach (Light light in dropped.GetComponentsInChildren<Light>(true))
        {
            light.enabled = false;
        }

        // One unit of the chosen stack is removed, then the private Inventory.Changed(false,
        // false) and Container.Save are invoked when they were found.
        Inventory inventory = _container.GetInventory();
        inventory.RemoveItem(food, 1);
        if (InventoryChangedMethod != null)
        {
            InventoryChangedMethod.Invoke(inventory, new object[] { false, false });
        }
        if (ContainerSaveMethod != null)
        {
            ContainerSaveMethod.Invoke(_container, null);
        }
    }

    /// <summary>
    /// The feed shows while the container holds any item TroughFoodRules counts as food, or while
    /// the current serving is still out.
    /// </summary>
    private void RefreshFeedVisual()
    {
        // Without feed children the timer is never advanced and nothing else runs.
        if (_visibleFeeds.Count == 0 || Time.time < _nextVisualRefresh)
        {
            return;
        }

        _nextVisualRefresh = Time.time + 0.35f;
        bool hasFood = false;
        if (_container && _container.GetInventory() != null)
        {
            foreach (ItemDrop.ItemData item in _container.GetInventory().GetAllItems())
            {
                if (item != null && item.m_stack > 0 && TroughFoodRules.IsFood(item))
                {
                    hasFood = true;
                    break;
                }
            }
        }

        if (_currentServing && _currentServing.m_itemData != null && _currentServing.m_itemData.m_stack > 0)
        {
            hasFood = true;
        }

        foreach (GameObject feed in _visibleFeeds)
        {
            if (feed)
            {
                feed.SetActive(hasFood);
            }
        }
    }

    /// <summary>
    /// Returns the first item, in GetAllItems order, that the private CanConsume accepts for this
    /// AI. It returns null when nothing matches, when the method wasn't found, or when the call
    /// returns something other than true.
    /// </summary>
    private ItemDrop.ItemData FindFood(MonsterAI ai)
    {
        if (ai == null || _container == null)
        {
            return null;
        }

        Inventory inventory = _container.GetInventory();
        if (inventory == null)
        {
            return null;
        }

        foreach (ItemDrop.ItemData item in inventory.GetAllItems())
        {
            if (item == null || item.m_stack <= 0 || CanConsumeMethod == null)
            {
                continue;
            }

            object result = CanConsumeMethod.Invoke(ai, new object[] { item });
            if (result is bool accepted && accepted)
            {
                return item;
            }
        }

        return null;
    }
}
