/*
 * Keeps an integer count per ResourceType for a component. Awake seeds a zero entry for every enum
 * value, then overwrites entries from the inspector's starting list. Adding, successful spending
 * and bulk spending each change the dictionary and then raise OnResourceChanged with the type and
 * its new total. Derived classes extend Awake and may override the add and spend methods.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Полный универсальный класс резервуара. 
/// Содержит и расширенную оболочку с БД, и чистое ядро математики под капотом.
/// </summary>
public abstract class InventoryBase : MonoBehaviour
{
    protected Dictionary<ResourceType, int> resources = new Dictionary<ResourceType, int>();

    [Header("Starting Storage")]
    [SerializeField] private List<StartingResource> startingResources;

    // --- ЕДИНЫЙ ИВЕНТ ИЗМЕНЕНИЯ ---
    public Action<ResourceType, int> OnResourceChanged;

    protected virtual void Awake()
    {
        InitializeInventory();
    }

    private void InitializeInventory()
    {
        foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
        {
            if (!resources.ContainsKey(type)) resources.Add(type, 0);
        }

        if (startingResources != null)
        {
            foreach (var startupResource in startingResources)
            {
                // Starting entries replace the seeded zero rather than add to it, so if a type is
                // listed twice, the later amount wins.
                resources[startupResource.Resource] = startupResource.Amount;
                // This fires during Awake, so only listeners attached before this component's
                // Awake receive these starting values.
                OnResourceChanged?.Invoke(startupResource.Resource, resources[startupResource.Resource]);
            }
        }
    }

    // --- ЧИСТОЕ ЯДРО МАТЕМАТИКИ (Надежная логика) ---

    public virtual void AddResource(ResourceType type, int amount)
    {
        if (amount <= 0) return;

        resources[type] += amount;
        OnResourceChanged?.Invoke(type, resources[type]);
    }

    public virtual bool TrySpendResource(ResourceType type, int amount)
    {
        // A zero or negative amount counts as a successful spend and changes nothing.
        if (amount <= 0) return true;

        // Direct indexing relies on Awake having seeded every type; a call made before Awake
        // throws KeyNotFoundException.
        if (resources[type] >= amount)
        {
            resources[type] -= amount;
            OnResourceChanged?.Invoke(type, resources[type]);
            return true;
        }
        return false;
    }

    public bool HasEnough(ResourceType type, int amount)
    {
        return resources[type] >= amount;
    }

    // --- ОБЕРТКИ ДЛЯ КОМПЛЕКСНЫХ ЗАТРАТ ---

    public bool HasEnoughResources(Dictionary<ResourceType, int> cost)
    {
        foreach (var kvp in cost)
        {
            if (!HasEnough(kvp.Key, kvp.Value)) return false;
        }
        return true;
    }

    // Прямое списание словаря без лишних проверок (для системных затрат)
    public virtual void SpendResources(Dictionary<ResourceType, int> cost)
    {
        foreach (var kvp in cost)
        {
            // The stock is clamped at zero instead of failing, e.g. stock 3 with cost 5 leaves 0
            // and still raises the event.
            resources[kvp.Key] = Mathf.Max(0, resources[kvp.Key] - kvp.Value);
            OnResourceChanged?.Invoke(kvp.Key, resources[kvp.Key]);
        }
    }

    // Геттер для БД-систем
    public int GetResourceCount(ResourceType type)
    {
        if (!resources.ContainsKey(type)) return 0;
        return resources[type];
    }
}
