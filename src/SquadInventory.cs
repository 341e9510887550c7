/*
 * Holds what a squad carries: rewards are added, skipping null resources. On return to base
 * everything is unloaded into MainBaseInventory, and Clear zeroes it before the squad is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ExpeditionSquad))]
public class SquadInventory : InventoryBase
{
    public void AddResources(List<ResourceCost> rewards)
    {
        if (rewards == null) return;

        foreach (var reward in rewards)
        {
            if (reward.Resource == null) continue;
            AddResource(reward.Resource.Type, reward.Amount);
        }
    }

    public void UnloadAllToBase()
    {
        foreach (ResourceType type in new List<ResourceType>(resources.Keys))
        {
            int amount = resources[type];
            if (amount > 0)
            {
                MainBaseInventory.Instance.AddResource(type, amount);
                resources[type] = 0;
                OnResourceChanged?.Invoke(type, 0);
            }
        }
    }

    public Dictionary<ResourceType, int> GetAllResources()
    {
        // Returns the inventory's own dictionary rather than a copy, so callers see and can change
        // live amounts.
        return resources;
    }

    public void Clear()
    {
        foreach (ResourceType type in new List<ResourceType>(resources.Keys))
        {
            // Only non-zero entries raise a change event; keys stay in the dictionary with zero
            // amounts.
            if (resources[type] != 0)
            {
                resources[type] = 0;
                OnResourceChanged?.Invoke(type, 0);
            }
        }
    }
}
