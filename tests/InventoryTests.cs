/*
 * Unit checks of the inventory, the resource database and the squad name pool, built on bare
 * prefabs rather than a loaded scene. Each class's constructor calls EngineHost.Reset, so every
 * test starts from an empty engine. The assembly attribute turns off parallel runs because all
 * tests share that one engine state and its singletons, such as MainBaseInventory.Instance.
 */
using System.Collections.Generic;
using System.Linq;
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
        // The list is set on the prefab before Instantiate, so the copy starts with 10 food and
        // registers itself as Instance.
        prefab.GetComponent<MainBaseInventory>().Set("startingResources",
            new List<StartingResource> { new StartingResource { Resource = ResourceType.Food, Amount = 10 } });
        var loaded = Object.Instantiate(prefab).GetComponent<MainBaseInventory>();

        Assert.Same(loaded, MainBaseInventory.Instance);
        Assert.Equal(10, loaded.GetResourceCount(ResourceType.Food));
        Assert.True(loaded.TrySpendResource(ResourceType.Food, 4));
        Assert.Equal(6, loaded.GetResourceCount(ResourceType.Food));
        // Spending 7 out of 6 fails and leaves the count at 6.
        Assert.False(loaded.TrySpendResource(ResourceType.Food, 7));
        Assert.Equal(6, loaded.GetResourceCount(ResourceType.Food));

        // Asking for 9 food out of 6 and 1 ice out of none still leaves both at zero. This bulk
        // call takes what is there instead of refusing the way TrySpendResource does.
        loaded.SpendResources(new Dictionary<ResourceType, int> { [ResourceType.Food] = 9, [ResourceType.Ice] = 1 });
        Assert.Equal(0, loaded.GetResourceCount(ResourceType.Food));
        Assert.Equal(0, loaded.GetResourceCount(ResourceType.Ice));
    }
}

public class RuleTests
{
    public RuleTests() => EngineHost.Reset();

    [Fact]
    public void InventoryIgnoresNonPositiveAmountsAndCostsAreCheckedTogether()
    {
        var inventory = Object.Instantiate(EngineHost.CreatePrefab("Store", typeof(MainBaseInventory))).GetComponent<MainBaseInventory>();
        inventory.AddResource(ResourceType.Ice, 3);
        // Adding a negative amount is ignored, and spending zero counts as success.
        inventory.AddResource(ResourceType.Ice, -2);
        Assert.Equal(3, inventory.GetResourceCount(ResourceType.Ice));
        Assert.True(inventory.TrySpendResource(ResourceType.Ice, 0));
        Assert.True(inventory.HasEnoughResources(new Dictionary<ResourceType, int> { [ResourceType.Ice] = 3 }));
        // Costs are checked as a set: 3 ice alone suffices, but one food the store lacks fails the
        // whole set.
        Assert.False(inventory.HasEnoughResources(new Dictionary<ResourceType, int> { [ResourceType.Ice] = 3, [ResourceType.Food] = 1 }));
    }

    [Fact]
    public void ResourceDatabaseKeepsTheFirstAssetOfEachTypeAndSkipsBlanks()
    {
        var first = ScriptableObject.CreateInstance<ResourceData>();
        var second = ScriptableObject.CreateInstance<ResourceData>();
        // The leading null shows that blanks are skipped. Both assets keep their default type,
        // found under Electricity, where the first one wins. A type with no asset gives null.
        var database = ScriptableObject.CreateInstance<ResourceDatabase>().Set("allResources", new List<ResourceData> { null, first, second });
        Assert.Same(first, database.GetAsset(ResourceType.Electricity));
        Assert.Null(database.GetAsset(ResourceType.Titanium));
    }

    [Fact]
    public void SquadNamesAreUniqueUntilThePoolRunsOutAndComeBackBare()
    {
        var manager = Object.Instantiate(EngineHost.CreatePrefab("Expeditions", typeof(ExpeditionManager))).GetComponent<ExpeditionManager>();
        // Ten draws give ten different names.
        var names = Enumerable.Range(0, 10).Select(_ => manager.GetUniqueSovietName()).ToList();
        Assert.Equal(10, names.Distinct().Count());
        // A name returned in its headquarters form, prefix and quotes included, goes back to the
        // pool bare and is the next one drawn.
        manager.ReturnNameToPool("Штаб разведки «" + names[3] + "»");
        Assert.Equal(names[3], manager.GetUniqueSovietName());
    }
}
