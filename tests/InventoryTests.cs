using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class InventoryTests
{
    public InventoryTests() => EngineHost.Reset();

    [Fact]
    public void MainBaseInventoryStartsFromTheInspectorListAndSpends()
    {
        var prefab = EngineHost.CreatePrefab("Inventory", typeof(MainBaseInventory));
        prefab.GetComponent<MainBaseInventory>().Set("startingResources",
            new List<StartingResource> { new StartingResource { Resource = ResourceType.Food, Amount = 10 } });
        var loaded = Object.Instantiate(prefab).GetComponent<MainBaseInventory>();

        Assert.Same(loaded, MainBaseInventory.Instance);
        Assert.Equal(10, loaded.GetResourceCount(ResourceType.Food));
        Assert.True(loaded.TrySpendResource(ResourceType.Food, 4));
        Assert.Equal(6, loaded.GetResourceCount(ResourceType.Food));
        Assert.False(loaded.TrySpendResource(ResourceType.Food, 7));
        Assert.Equal(6, loaded.GetResourceCount(ResourceType.Food));

        loaded.SpendResources(new Dictionary<ResourceType, int> { [ResourceType.Food] = 9, [ResourceType.Ice] = 1 });
        Assert.Equal(0, loaded.GetResourceCount(ResourceType.Food));
        Assert.Equal(0, loaded.GetResourceCount(ResourceType.Ice));
    }
}
