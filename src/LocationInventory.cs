/*
 * Holds a location's resources: SetupRewards adds rewards, skipping entries with no resource.
 * TransferAllToSquad moves every positive amount to a squad, zeroes it, and reports the zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocationInventory : InventoryBase
{
    public void TransferAllToSquad(SquadInventory squadInv)
    {
        if (squadInv == null) return;

        // Keys are copied first so the loop does not walk the dictionary while writing to it.
        foreach (ResourceType type in new List<ResourceType>(resources.Keys))
        {
            int amount = resources[type];
            if (amount > 0)
            {
                squadInv.AddResource(type, amount);
                resources[type] = 0;
                OnResourceChanged?.Invoke(type, 0);
            }
        }
    }

    public void SetupRewards(List<ResourceCost> rewards)
    {
        foreach (var reward in rewards)
        {
            if (reward.Resource == null) continue;
            AddResource(reward.Resource.Type, reward.Amount);
        }
    }
}
